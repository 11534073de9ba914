// Example: plays Visual Studio's part for the signing add-in and no more. It registers the signing
// tool's path where an installer would, builds a solution with a C# and a VB project in the
// Visual Studio stand-in, sets the add-in up and runs Sign and Unsign on chosen selections.
// Usage: SignAddInExample.exe [path of the signing tool]
using System;
using EnvDTE;
using Extensibility;
using Fenvovo.ClientAce.VS2010AddIn;
using Fenvovo.VisualStudio.StandIn;
using Microsoft.Win32;

namespace SignAddInExample
{
	static class Program
	{
		/// <summary>
		/// These are the full command names that Exec and QueryStatus receive; Step prints only the
		/// part after the last dot, so this one appears as Sign.
		/// </summary>
		const string Sign = "Fenvovo.ClientAce.VS2010AddIn.Connect.Sign";
		const string Unsign = "Fenvovo.ClientAce.VS2010AddIn.Connect.Unsign";

		static void Main(string[] args)
		{
			string tool = args.Length > 0 ? args[0] : @"C:\Program Files\Fenvovo\ClientAce\Sign.exe";
			// The tool path is written before the add-in is created, so it is in place when the
			// add-in connects; CreateSubKey opens the key, or creates it if it does not exist yet.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Fenvovo\ClientAce\Sign"))
				key.SetValue("Path", tool);

			VisualStudioHost host = new VisualStudioHost(typeof(Connect).FullName);
			Project cs = host.AddProject(VisualStudioHost.CSharp, "PlantViewer", "");
			// The VB project starts with a post-build command of its own, so the printed
			// post-build lines show what Sign and Unsign do with text that is already there.
			Project vb = host.AddProject(VisualStudioHost.VisualBasic, "PlantReports", "copy \"$(TargetPath)\" \\\\deploy");

			Connect addIn = new Connect();
			// OnConnection takes the custom array by ref, and an empty array passes no custom
			// arguments.
			Array custom = new object[0];
			// The host is connected in UI-setup mode, and the command bars it has recorded are
			// then printed, one line each.
			addIn.OnConnection(host.Dte, ext_ConnectMode.ext_cm_UISetup, host.AddIn, ref custom);
			foreach (var bar in host.CommandBars)
				Console.WriteLine("Command bar \"" + bar.Key + "\": " + string.Join(", ", bar.Value));

			Step(host, addIn, "C# project selected", new[] { cs }, null);
			Step(host, addIn, "Sign the C# project", new[] { cs }, Sign);
			Step(host, addIn, "both projects selected", new[] { cs, vb }, null);
			Step(host, addIn, "Sign the VB project", new[] { vb }, Sign);
			Step(host, addIn, "Unsign both projects", new[] { cs, vb }, Unsign);
			Step(host, addIn, "Sign the VB project again", new[] { vb }, Sign);
			// The post-build text is changed here without going through the add-in, and the
			// following step runs no command, so its output shows how the status reacts to that
			// edit alone.
			VisualStudioHost.SetPostBuildEvent(vb, "");
			Step(host, addIn, "post-build text of the VB project cleared by hand", new[] { vb }, null);
			host.AddProject(VisualStudioHost.CSharp, "PlantTests", "");
			Step(host, addIn, "a project added to the solution: the active VB project is signed again", new[] { vb }, null);
		}

		/// <summary>
		/// A step replaces the selection, runs the command through Exec if one is given, then
		/// prints the status of both commands and every project's post-build text; a null command
		/// only reports the state.
		/// </summary>
		static void Step(VisualStudioHost host, Connect addIn, string title, Project[] selection, string command)
		{
			host.Selection = selection;
			Console.WriteLine();
			Console.WriteLine("== " + title);
			if (command != null)
			{
				object varIn = null, varOut = null;
				bool handled = false;
				// The handled flag and varOut are not looked at afterwards.
				addIn.Exec(command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			}
			foreach (string name in new[] { Sign, Unsign })
			{
				// The status starts as Unsupported, so if QueryStatus leaves it unchanged,
				// Unsupported is what gets printed.
				vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
				object text = null;
				addIn.QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
				// LastIndexOf finds the final dot, so the full name ending in Connect.Unsign
				// prints as Unsign.
				Console.WriteLine(name.Substring(name.LastIndexOf('.') + 1) + ": " + status);
			}
			// A null post-build event prints as empty, and each line break becomes " | " so a
			// multi-line event fits on one line; VB projects also show their signed global if it
			// exists.
			foreach (Project project in host.Projects)
				Console.WriteLine(project.Name + " post-build: " + (VisualStudioHost.PostBuildEvent(project) ?? "").Replace("\r\n", " | ")
					+ (project.Kind == VisualStudioHost.VisualBasic && project.Globals.get_VariableExists("signed") ? "   (signed = " + project.Globals["signed"] + ")" : ""));
		}
	}
}
