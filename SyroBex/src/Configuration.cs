/*
 * Holds the job view settings: login, service addresses, refresh interval, compiler error
 * patterns, per-experiment line offsets and result-code colors. The constructor fills in defaults.
 * Because the class and CompilerErrorPattern are serializable, ConfigurationManager can write the
 * whole graph to the config file and read it back. The Category and Description attributes group
 * and describe each property for component-model property editors.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
namespace SyroBex
{
	/// <summary>
	/// Provides an interface for all settings of the job view.
	/// </summary>
	[Serializable]
    public class Configuration
    {
        public Configuration(String configFile)
        {
            login = "";
            password = "";
            ELLELIAExperimentService = "http://services.example/dclv2/dclexperimentservice/dclexperimentservice.asmx";
            ELLELIATicketService = "http://services.example/dclv2/dclticketserver/dclticketserver.asmx";
            webFrontEndURL = "http://services.example/webfrontend";
            this.configFile = configFile;
            refresh = 5;
            errorPatterns = new ArrayList();
            errorPatterns.Add(new CompilerErrorPattern("MS .NET", "^(?<filename>.+)\\((?<line>\\d+),(?<column>\\d+)\\):\\s+(?<message>.+)$", "", ""));
            errorPatterns.Add(new CompilerErrorPattern("MS Visual C++", "(?<filename>[^\\(]*)[\\(](?<line>\\d+)[)].:.([^:]*):\\s*(?<message>.*)",
                "(?<filename>[^\\(]*)[\\(](?<line>\\d+)[)].:.(warning[^:]*):\\s*(?<message>.+)", "\\s+(?<extra>.*)"));
            // A warning needs a literal "warning:" after the line number. For example, after
            // "Main.java:7: cannot find symbol", the next line "symbol  : variable x" matches
            // neither main expression. It then matches the extra expression and becomes that
            // item's ExtraMessage.
            errorPatterns.Add(new CompilerErrorPattern("Generic", "(?<filename>.+?):(?<line>\\d+):(?<message>.+)",
                "(?<filename>[^\\(]+):(?<line>\\d+):\\s*warning:\\s*(?<message>.+)", "\\s*(?<extra>(?:symbol|location|found|required)\\s*:.*)"));
            codeLinesOverhead = new Hashtable();
            codeLinesOverhead.Add("Hau den Lukas - Perform API", 0);
            codeLinesOverhead.Add("Pendulum", 98);
            codeLinesOverhead.Add("Lego Simulator", 1);
            codeLinesOverhead.Add("Lego_Robots", 31);
			// Keys are result codes compared exactly as written, because the Hashtable uses the
			// default case-sensitive comparer.
			resultCodeColors = new Hashtable();
			resultCodeColors.Add("Failed",Color.Red);
			resultCodeColors.Add("Experiment crashed",Color.Red);
			resultCodeColors.Add("Stop Call Failed",Color.Red);
			resultCodeColors.Add("StopSignal",Color.Green);
			resultCodeColors.Add("ready",Color.Green);
			resultCodeColors.Add("Successful",Color.Green);
			resultCodeColors.Add("",Color.Green);
        }
        
        private String login;
        private String password;
        private String _ELLELIAExperimentService;
        private String _ELLELIATicketService;
        private String configFile;
        private String webFrontEndURL;

        private int refresh;
        private ArrayList errorPatterns;
        private Hashtable codeLinesOverhead;
        private Hashtable resultCodeColors;

		[CategoryAttribute("User Settings"),DescriptionAttribute("The login name for the ELLELIA user.")]
        public String Login
        {
            get { return this.login; }
            set { this.login = value; }
        }
		[CategoryAttribute("User Settings"),DescriptionAttribute("The password assigned with the login name of the user.")]
        public String Password
        {
            get { return this.password; }
            set { this.password = value; }
        }
		[CategoryAttribute("Service Settings"),DescriptionAttribute("The URL of the ELLELIA Experiment Web Service.")]
        public String ELLELIAExperimentService
        {
            get { return this._ELLELIAExperimentService; }
            set { this._ELLELIAExperimentService = value; }
        }
        [CategoryAttribute("Service Settings"), DescriptionAttribute("The URL of the ELLELIA Ticket Web Service.")]
        public String ELLELIATicketService
        {
            get { return this._ELLELIATicketService; }
            set { this._ELLELIATicketService = value; }
        }
        [CategoryAttribute("Service Settings"), DescriptionAttribute("The URL of the ELLELIA Web Front End.")]
        public String WebFrontEndURL
        {
            get { return this.webFrontEndURL; }
            set { this.webFrontEndURL = value; }
        }
        [CategoryAttribute("Internal Settings"), BrowsableAttribute(false), DescriptionAttribute("The path and name of the users config file.")]
        public String ConfigFile
        {
            get { return this.configFile; }
            set { this.configFile = value; }
        }
        [CategoryAttribute("Add-In Settings"), DescriptionAttribute("The refresh intervall for the ELLELIA Add-In Job View.")]
        public int RefreshInterval
        {
            get { return refresh; }
            set { refresh = value; }
        }
        [CategoryAttribute("User Settings"), DescriptionAttribute("A list of error patterns for parsing of compiler output.")]
        public ArrayList ErrorPatterns
        {
            // Returns the live list, so changes made by the caller alter this configuration
            // directly; the same holds for both Hashtable properties.
            get { return errorPatterns; }
            set { errorPatterns = value; }
        }
        [CategoryAttribute("User Settings"), DescriptionAttribute("Maps experiment names to the number (int) of lines which are added before the sent code.")]
        public Hashtable CodeLinesOverhead
        {
            get { return codeLinesOverhead; }
            set { codeLinesOverhead = value; }
        }
		[CategoryAttribute("User Settings"),DescriptionAttribute("Maps extended result codes to Colors in which the text of the job node is displayed.")]
		public Hashtable ResultCodeColors
		{
			get {return resultCodeColors;}
			set {resultCodeColors = value;}
		}
    }
}
