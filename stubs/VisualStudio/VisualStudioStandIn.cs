// Stand-in for Visual Studio, the host that loads the add-in (not rebuilt): the automation objects
// that the add-in's Connect calls (the application object, its commands and command bars, the
// solution, its projects with Kind, Properties and Globals), as RealProxy objects that answer the
// interop interfaces by member name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;

namespace Fenvovo.VisualStudio.StandIn
{
	/// <summary>An automation object: members answered by handlers, plain properties kept in Values.</summary>
	public class AutomationObject : RealProxy, IRemotingTypeInfo
	{
		public readonly Dictionary<string, Func<object[], object>> Members = new Dictionary<string, Func<object[], object>>();
		public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public AutomationObject() : base(typeof(MarshalByRefObject)) { }

		public string TypeName { get; set; }
		/// <summary>
		/// Any cast of the proxy succeeds, whereas a Visual Studio automation object fails a cast
		/// to an interface it does not implement.
		/// </summary>
		public bool CanCastTo(Type fromType, object o) { return true; }
		public T As<T>() { return (T)GetTransparentProxy(); }

		/// <summary>
		/// A member with no handler or stored value, such as Properties.Item or
		/// Globals.VariableNames, returns NotImplementedException here, while Visual Studio
		/// implements them.
		/// </summary>
		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			object[] args = call.Args;
			string name = call.MethodName;
			Func<object[], object> member;
			object result = null;
			if (Members.TryGetValue(name, out member))
				result = member(args);
			else if (name.StartsWith("get_") && Values.ContainsKey(name.Substring(4)))
				result = Values[name.Substring(4)];
			else if (name.StartsWith("set_") && args.Length == 1)
				Values[name.Substring(4)] = args[0];
			else if (name == "GetEnumerator" && Values.ContainsKey("Items"))
				result = ((IEnumerable)Values["Items"]).GetEnumerator();
			else
				return new ReturnMessage(new NotImplementedException("Visual Studio stand-in: " + name), call);
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}
	}

	/// <summary>Visual Studio with one solution: its projects, the selection and the command bars made.</summary>
	public class VisualStudioHost
	{
		public const string CSharp = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string VisualBasic = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";

		public readonly List<Project> Projects = new List<Project>();
		public readonly Dictionary<string, List<string>> CommandBars = new Dictionary<string, List<string>>();
		public readonly List<string> Commands = new List<string>();
		public object[] Selection = new object[0];
		public readonly _DTE Dte;
		public readonly AddIn AddIn;

		public VisualStudioHost(string addInClass)
		{
			AutomationObject projects = new AutomationObject();
			projects.Values["Items"] = Projects;
			projects.Members["get_Count"] = a => Projects.Count;
			AutomationObject solution = new AutomationObject();
			solution.Values["Projects"] = projects.As<Projects>();

			AutomationObject commands = new AutomationObject();
			commands.Members["AddCommandBar"] = a =>
			{
				string barName = (string)a[0];
				if (CommandBars.ContainsKey(barName))
					throw new ArgumentException("A command bar named " + barName + " exists already.");
				CommandBars[barName] = new List<string>();
				AutomationObject bar = new AutomationObject();
				bar.Values["Name"] = barName;
				return bar.GetTransparentProxy();
			};
			commands.Members["AddNamedCommand"] = a =>
			{
				string commandName = addInClass + "." + a[1];
				if (Commands.Contains(commandName))
					throw new ArgumentException("The command " + commandName + " exists already.");
				Commands.Add(commandName);
				AutomationObject command = new AutomationObject();
				command.Values["Name"] = commandName;
				command.Members["AddControl"] = b => { CommandBars[(string)((AutomationObject)RemotingServices.GetRealProxy(b[0])).Values["Name"]].Add(commandName); return null; };
				return command.GetTransparentProxy();
			};

			AutomationObject dte = new AutomationObject();
			dte.Values["Commands"] = commands.GetTransparentProxy();
			dte.Values["Solution"] = solution.GetTransparentProxy();
			dte.Members["get_ActiveSolutionProjects"] = a => Selection;
			Dte = dte.As<_DTE>();
			AddIn = new AutomationObject().As<AddIn>();
		}

		/// <summary>Adds a project of the given kind with a PostBuildEvent property and solution globals.</summary>
		public Project AddProject(string kind, string name, string postBuildEvent)
		{
			AutomationObject postBuild = new AutomationObject();
			postBuild.Values["Name"] = "PostBuildEvent";
			postBuild.Values["Value"] = postBuildEvent;
			AutomationObject other = new AutomationObject();
			other.Values["Name"] = "AssemblyName";
			other.Values["Value"] = name;
			AutomationObject properties = new AutomationObject();
			// A project here has only the AssemblyName and PostBuildEvent properties, whereas a
			// Visual Studio project exposes many more.
			properties.Values["Items"] = new object[] { other.GetTransparentProxy(), postBuild.GetTransparentProxy() };

			Dictionary<string, object> variables = new Dictionary<string, object>();
			AutomationObject globals = new AutomationObject();
			globals.Values["Persisted"] = new List<string>();
			globals.Members["get_VariableValue"] = a => variables.ContainsKey((string)a[0]) ? variables[(string)a[0]] : null;
			globals.Members["set_VariableValue"] = a => { variables[(string)a[0]] = a[1]; return null; };
			globals.Members["get_VariableExists"] = a => variables.ContainsKey((string)a[0]);
			// Setting VariablePersists to false does not remove an already persisted name, and
			// reading VariablePersists is unhandled. In Visual Studio, false stops the variable
			// being saved.
			globals.Members["set_VariablePersists"] = a =>
			{
				List<string> persisted = (List<string>)globals.Values["Persisted"];
				if ((bool)a[1] && !persisted.Contains((string)a[0]))
					persisted.Add((string)a[0]);
				return null;
			};

			AutomationObject project = new AutomationObject();
			project.Values["Kind"] = kind;
			project.Values["Name"] = name;
			project.Values["Properties"] = properties.GetTransparentProxy();
			project.Values["Globals"] = globals.GetTransparentProxy();
			Project result = project.As<Project>();
			Projects.Add(result);
			return result;
		}

		public static string PostBuildEvent(Project project)
		{
			foreach (Property property in project.Properties)
				if (property.Name == "PostBuildEvent")
					return property.Value as string;
			return null;
		}

		public static void SetPostBuildEvent(Project project, string value)
		{
			foreach (Property property in project.Properties)
				if (property.Name == "PostBuildEvent")
					property.Value = value;
		}

		public static bool IsPersisted(Project project, string variable)
		{
			return ((List<string>)((AutomationObject)RemotingServices.GetRealProxy(project.Globals)).Values["Persisted"]).Contains(variable);
		}
	}
}
