/*
 * Adds two toolbar commands to the development environment that switch signing of a project's
 * build output on and off by editing the project's PostBuildEvent property. Signing appends two
 * command lines that call an external tool, whose path is read from the registry: one runs on the
 * built target and one on the .vshost.exe host, each with a matching license file name. Unsigning
 * removes those lines again. VB projects also carry a persisted global variable set to active or
 * inactive. QueryStatus uses that variable, or for C# projects the presence of the command line,
 * to offer only the button that applies.
 */
#region Using Directives

using Extensibility;
using EnvDTE;
using Microsoft.Win32;
using Microsoft.VisualStudio.CommandBars;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace Fenvovo.ClientAce.VS2010AddIn
{
	/// <summary>
	/// Implements an add-in to automatically sign ClientAce client executables.
	/// </summary>
    [Guid("521B10CF-C456-4CEB-8CC6-BBBD681594B3"), ProgId("Fenvovo.ClientAce.VS2010.AddIn")]
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		//-------------------------------------------------------------------
		#region Constructors
		//-------------------------------------------------------------------

		/// <summary>
		/// Object constructor.
		/// </summary>
		public Connect()
		{
		}

		//-------------------------------------------------------------------
		#endregion

		//-------------------------------------------------------------------
		#region Private Constants
		//-------------------------------------------------------------------
	
		private const string		m_LocalMachineSubKey				= @"SOFTWARE\Fenvovo\ClientAce\Sign";

		/// <summary>
		/// The post-build lines pass the tool an output path and a license name built from build
		/// macros; for example, a target named App gives App.lic and App.vshost.lic.
		/// </summary>
		private const string		m_RegistryValue						= "Path";
		private const string		m_LicenseName						= "$(TargetName).lic";
		private const string		m_DebugLicenseName					= "$(TargetName).vshost.lic";
		private const string		m_DebugOutputName					= @"$(TargetDir)$(TargetName).vshost.exe";
		private const string		m_MessageBoxMessage					= "Sign.exe not found. Please re-install.";

		// User defined variable names:
		private const string		m_UserPropertySigned				= "signed";
		/// <summary>
		/// These are the values stored in the VB global named by m_UserPropertySigned. Any other
		/// value counts as not active for Sign and as not inactive for Unsign.
		/// </summary>
		private const string		m_UserPropertyActive				= "active";
		private const string		m_UserPropertyInactive				= "inactive";
		private const string		m_PostBuildEvent					= "PostBuildEvent";
		// Project Type Globally Unique Identifiers (GUIDs)
		private const string		m_VBID								= "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		private const string		m_CSID								= "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		private const string		m_ClrID								= "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		
		// Command Identifiers
		private const string		m_CommandBarName					= "Fenvovo Sign Bar";
		private const string		m_SignName							= "Sign";
		private const string		m_UnsignName						= "Unsign";
		private const string		m_SignTooltip						= "Sign the output of currently selected project";
		private const string		m_UnsignTooltip						= "Unsign the output of currently selected project";
		private const string		m_CommandNameSign					= "Fenvovo.ClientAce.VS2010AddIn.Connect.Sign";
		private const string		m_CommandNameUnsign					= "Fenvovo.ClientAce.VS2010AddIn.Connect.Unsign";
		/// <summary>
		/// QueryStatus reports this full command name as supported and enabled, but OnConnection
		/// creates no button for it.
		/// </summary>
		private const string		m_CommandNameConnect				= "Fenvovo.ClientAce.VS2010AddIn.Connect.kep_copyprotection_addin";
	
		//-------------------------------------------------------------------
		#endregion

		//-------------------------------------------------------------------
		#region Private Data
		//-------------------------------------------------------------------

		private _DTE				m_ApplicationObject;
		private AddIn				m_AddInInstance;
		/// <summary>
		/// m_Initialized and m_ProjectCount let InitVbProjects rescan only on the first Sign status
		/// query, or after the solution's project count changes.
		/// </summary>
		private bool				m_Initialized;
		private int					m_ProjectCount;
		
		//-------------------------------------------------------------------
		#endregion

		//-------------------------------------------------------------------
		#region IDTExtensibility2 Members
		//-------------------------------------------------------------------
		
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			// Both casts are kept for the add-in's lifetime, and every command and status method
			// reads the solution through m_ApplicationObject.
			m_ApplicationObject = (_DTE) application;
			m_AddInInstance = (AddIn) addInInst;

			// The command bar and commands are created only in the UI setup pass, not on every
			// load.
			if(connectMode == ext_ConnectMode.ext_cm_UISetup)
			{
				object[] contextGUIDS = new object[] { };
				EnvDTE80.Commands2 commands = (EnvDTE80.Commands2) m_ApplicationObject.Commands;
	
				try
				{
					CommandBar signCommandBar = (CommandBar) commands.AddCommandBar(m_CommandBarName,
						vsCommandBarType.vsCommandBarTypeToolbar, null, 1);

					Command signCommand = commands.AddNamedCommand(m_AddInInstance, m_SignName,
						m_SignName, m_SignTooltip, true, 240, ref contextGUIDS, (int) (vsCommandStatus.vsCommandStatusSupported |
						vsCommandStatus.vsCommandStatusEnabled));

					// Positions 1 and 2 put Sign before Unsign on the bar.
					signCommand.AddControl(signCommandBar, 1);

					Command unsignCommand = commands.AddNamedCommand(m_AddInInstance, m_UnsignName,
						m_UnsignName, m_UnsignTooltip, true, 241, ref contextGUIDS, (int)(vsCommandStatus.vsCommandStatusSupported |
						vsCommandStatus.vsCommandStatusEnabled));

					unsignCommand.AddControl(signCommandBar, 2);

					signCommandBar.Position = MsoBarPosition.msoBarTop;
					signCommandBar.Visible = true;
					signCommandBar.Enabled = true;
				}
				catch(Exception)
				{
                    // Exception can occur if commands being added already exist.
				}							
			}
		}
		
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
		}
		
		public void OnAddInsUpdate(ref Array custom)
		{
		}
		
		public void OnStartupComplete(ref Array custom)
		{
		}
		
		public void OnBeginShutdown(ref Array custom)
		{
		}
		
		//-------------------------------------------------------------------
		#endregion

		//-------------------------------------------------------------------
		#region IDTCommandTarget Members
		//-------------------------------------------------------------------
		
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			// Only the plain status query is answered. Requests for name or status text leave
			// status untouched.
			if(neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
			{
				if(commandName == m_CommandNameConnect)
				{
					status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
				}
				if(commandName == m_CommandNameSign)
				{
					// This runs before the status check so that VB projects marked active get
					// their post-build lines back when the solution's projects change.
					InitVbProjects();

					status = GetSignStatus();
				}
				if(commandName == m_CommandNameUnsign)
				{
					status = GetUnsignStatus();
				}
			}
		}
		
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// handled stays false for any execute option other than DoDefault.
			handled = false;
			if(executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if(commandName == m_CommandNameSign)
				{
					// Each project in the active selection is signed in turn. A missing install
					// path shows the message once per project.
					Array projects = m_ApplicationObject.ActiveSolutionProjects as Array;
					if(projects != null)
					{
						foreach(Project project in projects)
						{
							SignProject(project);
						}
					}
				}
				else if(commandName == m_CommandNameUnsign)
				{
					Array projects = m_ApplicationObject.ActiveSolutionProjects as Array;
					if(projects != null)
					{
						foreach(Project project in projects)
						{
							// VB projects record the state in a persisted global, so it stays with
							// the solution and drives GetUnsignStatus.
							if(project.Kind == m_VBID)
							{
								project.Globals[m_UserPropertySigned] = m_UserPropertyInactive;
								project.Globals.set_VariablePersists(m_UserPropertySigned, true);
							}

							foreach(Property projectProperty in project.Properties)
							{
								if(projectProperty.Name == m_PostBuildEvent)
								{
									// The search text is rebuilt from the current InstallPath, so
									// only a line with exactly the same path and quoting is
									// removed.
									string oldPostBuildStringx86 = GetPostBuildString();
									string currentPostBuildEvent = projectProperty.Value as string;
									if(currentPostBuildEvent != null)
									{
									 	if(currentPostBuildEvent.IndexOf(oldPostBuildStringx86) != -1)
									 	{
									 		projectProperty.Value = currentPostBuildEvent.Replace(oldPostBuildStringx86, string.Empty);
									 	}
									}
									
									string oldPostBuildDebugStringx86 = GetPostBuildDebugString();
									// Value is read again so that the debug line is removed from
									// the text already stripped of the release line.
									string currentPostBuildEventDebug = projectProperty.Value as string;
									if(currentPostBuildEventDebug != null)
									{
									 	if(currentPostBuildEventDebug.IndexOf(oldPostBuildDebugStringx86) != -1)
									 	{
									 		projectProperty.Value = currentPostBuildEventDebug.Replace(oldPostBuildDebugStringx86, string.Empty);
									 	}
									}
									// Only the first property named PostBuildEvent is handled.
									break;
								}
							}
						}
					}
				}
				handled = true;
			}
		}
	
		#endregion

		//-------------------------------------------------------------------
		#region Private Methods
		//-------------------------------------------------------------------
		
		private void SignProject(Project project)
		{
			// Without the tool's path the post-build lines would call an empty command.
			if(InstallPath == null)
			{
				MessageBox.Show(m_MessageBoxMessage);
				return;
			}

			// The VB global is set before the event text is edited and is persisted, which lets
			// InitVbProjects re-sign the project later.
			if(project.Kind == m_VBID)
			{
				project.Globals[m_UserPropertySigned] = m_UserPropertyActive;
				project.Globals.set_VariablePersists(m_UserPropertySigned, true);
			}
			
			foreach(Property projectProperty in project.Properties)
			{
				if(projectProperty.Name == m_PostBuildEvent)
				{
					string postBuildStringx86 = GetPostBuildString();
					string postBuildStringDebugx86 = GetPostBuildDebugString();
					
					string currentPostBuildEvent = projectProperty.Value as string;
					// An empty or non-string event gets both lines joined by CRLF, with no leading
					// blank line.
					if(currentPostBuildEvent == null || currentPostBuildEvent.Length == 0)
					{
						projectProperty.Value = postBuildStringx86;
						projectProperty.Value += "\r\n" + postBuildStringDebugx86;
						break;
					}

					// Each line is appended only if the original text lacks it, so signing twice
					// adds no duplicates. Both checks use the value read before either append.
					if(currentPostBuildEvent.IndexOf(postBuildStringx86) == -1)
					{
						projectProperty.Value += "\r\n" + postBuildStringx86;
					}
					if(currentPostBuildEvent.IndexOf(postBuildStringDebugx86) == -1)
					{
						projectProperty.Value += "\r\n" + postBuildStringDebugx86;
					}

					break;
				}
			}
		}

		private void InitVbProjects()
		{
			// A rescan happens on the first call and whenever the number of top-level projects
			// differs from the last scan. A change that keeps the count the same does not trigger
			// one.
			if(!m_Initialized || m_ProjectCount != m_ApplicationObject.Solution.Projects.Count)
			{
				foreach(Project project in m_ApplicationObject.Solution.Projects)
				{
					if(project.Kind == m_VBID)
					{
						// Only VB projects whose stored state is active are signed again, and
						// SignProject adds only the lines that are missing.
						if(project.Globals.get_VariableExists(m_UserPropertySigned))
						{
							string variableValue = project.Globals[m_UserPropertySigned] as string;
							if (variableValue == m_UserPropertyActive)
							{
								SignProject(project);
							}
						}
					}
				}

				m_Initialized = true;
				m_ProjectCount = m_ApplicationObject.Solution.Projects.Count;
			}
		}

		/// <summary>
		/// Decides whether Sign is offered. The result is enabled when some selected VB project is
		/// not marked active, or some selected C# project's PostBuildEvent lacks the release line.
		/// Projects of other kinds never enable it. For example, a VB project marked active
		/// followed by a C# project without the line yields enabled.
		/// </summary>
		private vsCommandStatus GetSignStatus()
		{
			vsCommandStatus result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;

			Array projects = m_ApplicationObject.ActiveSolutionProjects as Array;
			bool visible = false;
			if(projects != null && projects.Length > 0)
			{
				// Check for multiple projects
				foreach(Project project in projects)
				{
					if(project.Kind == m_VBID)
					{
						if(project.Globals.get_VariableExists(m_UserPropertySigned))
						{
							string variableValue = project.Globals[m_UserPropertySigned] as string;
							if(variableValue == m_UserPropertyActive)
							{
								result = vsCommandStatus.vsCommandStatusUnsupported;
								continue;
							}
						
							result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
							visible = true;
							break;
						}

						// A VB project with no stored state is treated as unsigned, so Sign is
						// offered.
						result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
						visible = true;
						break;
					}
					
					else if(project.Kind == m_CSID)
					{
						// For C#, the release line alone decides; the debug line is not checked.
						foreach(Property projectProperty in project.Properties)
						{
							if(projectProperty.Name == m_PostBuildEvent)
							{
								string postBuildStringx86 = GetPostBuildString();
								
								string currentPostBuildEvent = projectProperty.Value as string;
								if(currentPostBuildEvent != null && currentPostBuildEvent.IndexOf(postBuildStringx86) != -1)
								{
									result = vsCommandStatus.vsCommandStatusUnsupported;
									break;
								}

								result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
								visible = true;
								break;
							}
						}
					}
				}
			}
			else
			{
				result = vsCommandStatus.vsCommandStatusUnsupported;
			}

			// The final status comes from visible alone, whatever result was set inside the loop.
			if(visible == true)
			{
				result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			}
			else
			{
				result = vsCommandStatus.vsCommandStatusUnsupported;
			}

			return result;
		}

		/// <summary>
		/// This mirrors GetSignStatus. Unsign is offered when a selected VB project's stored state
		/// is anything other than inactive, or a selected C# project's PostBuildEvent contains the
		/// release line. A VB project with no stored state never enables it.
		/// </summary>
		private vsCommandStatus GetUnsignStatus()
		{
			vsCommandStatus result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;

			Array projects = m_ApplicationObject.ActiveSolutionProjects as Array;
			bool visible = false;
			if(projects != null && projects.Length > 0)
			{
				// Check for multiple projects
				foreach(Project project in projects)
				{
					if(project.Kind == m_VBID)
					{
						if(project.Globals.get_VariableExists(m_UserPropertySigned))
						{
							string variableValue = project.Globals[m_UserPropertySigned] as string;
							if(variableValue == m_UserPropertyInactive)
							{
								result = vsCommandStatus.vsCommandStatusUnsupported;
								continue;
							}

							result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
							visible = true;
							break;
						}

						result = vsCommandStatus.vsCommandStatusUnsupported;
						continue;
					}
					
					else if(project.Kind == m_CSID)
					{
						foreach(Property projectProperty in project.Properties)
						{
							if(projectProperty.Name == m_PostBuildEvent)
							{
								string postBuildStringx86 = GetPostBuildString();
								
								string currentPostBuildEvent = projectProperty.Value as string;
								// Only the release line is tested, so a project holding just the
								// debug line is not offered Unsign.
								if(currentPostBuildEvent != null && currentPostBuildEvent.IndexOf(postBuildStringx86) != -1)
								{
									result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
									visible = true;
									break;
								}

								result = vsCommandStatus.vsCommandStatusUnsupported;
								break;
							}
						}
					}
				}
			}
			else
			{
				result = vsCommandStatus.vsCommandStatusUnsupported;
			}

			if(visible == true)
			{
				result = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			}
			else
			{
				result = vsCommandStatus.vsCommandStatusUnsupported;
			}

			return result;
		}

		/// <summary>
		/// For example, a path P gives "P" "$(TargetPath)" "$(TargetName).lic". The macros are left
		/// for the build to expand, and a null path concatenates as empty text between the first
		/// quotes.
		/// </summary>
		private string GetPostBuildString()
		{
			return "\"" + InstallPath + "\" \"$(TargetPath)\" \"" + m_LicenseName + "\"";
		}

		/// <summary>
		/// This builds the same form for the .vshost.exe host in the target directory, paired with
		/// $(TargetName).vshost.lic.
		/// </summary>
		private string GetPostBuildDebugString()
		{
			return "\"" + InstallPath + "\" \"" + m_DebugOutputName + "\" \"" + m_DebugLicenseName + "\"";
		}

		/// <summary>
		/// The registry is read on every access, so each post-build string reflects the registry
		/// value at that moment.
		/// </summary>
		private string InstallPath
		{
			get
			{
				// Returns null when the key or value is missing; SignProject then stops with a message.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(m_LocalMachineSubKey);
				if (key == null)
				{
					return null;
				}
				object entry = key.GetValue(m_RegistryValue);
				// The key is closed before the value is inspected, because GetValue has already
				// returned the entry.
				key.Close();
				if (entry == null)
				{
					return null;
				}
				else
				{
					return entry.ToString();
				}
			}
		}

		//-------------------------------------------------------------------
		#endregion
	}
}
