/*
 * Collects the fixed values the setup-building plugin shares: registry paths and path templates,
 * command IDs, COM and application identifiers, Visual Studio project-kind GUIDs, interop assembly
 * names per version slot, and tables describing each supported Office application. No member runs
 * logic; callers read the fields, fill template placeholders with string.Format and pick array
 * entries by index. Those indexes only work while sibling arrays stay aligned: every *_PIANames
 * array keeps the same five version slots, and the five application tables keep the same twelve
 * positions, so an edit to one array has to be repeated in its siblings.
 */
using System;
using System.ComponentModel;
using System.Resources;
using Microsoft.Win32;
using System.Windows;
using System.Runtime.InteropServices;

namespace ObroVik.Projects.Common
{
	/// <summary>
	///		Represents various objects and constants used in the ObroVik
    ///     for Office and .NET - Visual Studio Deployment solution.
	/// </summary>
	[ComVisible(false)]
	internal class OBDELIXConstants
	{
		#region Registry Keys

		/// <summary>Registry key for custom installer class location. Obsolete, only used for backwards compatibility.</summary>
		public const string                             InstallerAttributeName = "msi";
		/// <summary>Registry key for assembly containing custom actions classes.</summary>
        public const string                             CustomActionAttributeName = "customActionAssembly";
        /// <summary>Registry key for custom actions class name.</summary>
        public const string                             CustomActionClassAttributeName = "customActionClass";
        /// <summary>Default HTTP directory name containing custom actions.</summary>
        public const string                             CustomActionWebDirName = "actions";

        /// <summary>The key used to store information about ObroVik products.</summary>
        public const string                             obdelixInstRegKey = @"SOFTWARE\ObroVik\InstalledProducts\";

		#endregion

        #region Command IDs

        /// <summary>
        /// Six consecutive command IDs, 0x0700 through 0x0705 (1792 to 1797 in decimal); each must
        /// stay distinct because a command is told apart by this number, and the next unused value
        /// in the run is 0x0706.
        /// </summary>
        public const int                                cmdidRegisterCTXCommand = 0x0700;
        public const int                                cmdidUnregisterCTXCommand = 0x0701;
        public const int                                cmdidCreateSetupCTXCommand = 0x0702;
        /// <summary>
        /// The CTX and Build variants pair up by offset 3: register is 0x0700 and 0x0703,
        /// unregister 0x0701 and 0x0704, create setup 0x0702 and 0x0705.
        /// </summary>
        public const int                                cmdidRegisterBuildCommand = 0x0703;
        public const int                                cmdidUnregisterBuildCommand = 0x0704;
        public const int                                cmdidCreateSetupProjectCommand = 0x0705;

        #endregion

		#region Component GUIDs

        /// <summary>
        /// These component and interface IDs are written without braces, unlike the application IDs
        /// further down; new Guid accepts either form, but any text comparison or path built from
        /// them has to add or strip braces to match.
        /// </summary>
        public const string                             RTDUpdateEventID = "A43788C1-D91B-11D3-8F39-00C04F3651B8";
        public const string                             RtdServerID = "EC0E6191-DB51-11D3-8F3E-00C04F3651B8";
        public const string                             OBDELIXLibraryID = "00000000-0000-0000-0000-000000000000";

        public const string                             CreateITypeLibID = "00020406-0000-0000-C000-000000000046";

            /// <summary>
            /// This group mixes letter case, for example 11d2 inside AssemblyNameID; parsing into a
            /// Guid ignores case, while an ordinal string comparison against another rendering of
            /// the same ID would not match.
            /// </summary>
            public const string                             AssemblyCacheID = "E707DCDE-D1CD-11D2-BAB9-00C04F8ECEAE";
            public const string                             AssemblyNameID = "CD193BC0-B4BC-11d2-9833-00C04FC31D2E";
            public const string                             InstallReferenceItemID = "582DAC66-E678-449F-ABA6-6FAAEC8A9394";
            public const string                             InstallReferenceEnumID = "56B1A988-7C0C-4AA2-8639-C3EB5A90226F";

        // Main Office  applications
		public const string                             ExcelID = "{00020813-0000-0000-C000-000000000046}";
		/// <summary>
		/// From ExcelID on, the application IDs carry surrounding braces and upper-case hex, so
		/// they compare directly with text in that braced form, and new Guid parses them just as
		/// well.
		/// </summary>
		public const string                             WordID = "{00020905-0000-0000-C000-000000000046}";
		public const string                             OutlookID = "{00062FFF-0000-0000-C000-000000000046}";
		public const string                             PowerPointID = "{91493440-5A91-11CF-8700-00AA0060263B}";
		public const string                             AccessID = "{4AFFC9A0-5F99-101B-AF4E-00AA003F0F07}";
		public const string                             ProjectID = "{A7107640-94DF-1068-855E-00DD01075445}";
		public const string                             FrontPageID = "{3824BCD5-7042-11CE-8E17-0020AF9F9648}";
        public const string                             MapPointID = "{15A40120-24D2-4FDB-8155-5F65FCE7017F}";
        public const string                             VisioID = "{00021A98-0000-0000-C000-000000000046}";
        public const string                             PublisherID = "{0002123C-0000-0000-C000-000000000046}";
        public const string                             OfficeID = "{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}";
        public const string                             VBEID = "{0002E157-0000-0000-C000-000000000046}";
        public const string                             InfoPathID = "{FD34A360-115F-43CA-8D6F-BBD45FD6F828}";
        /// <summary>
        /// InfoPath64ID differs from InfoPathID in a single character, so a slip in either still
        /// gives a well-formed but different identifier that no parse would reject.
        /// </summary>
        public const string                             InfoPath64ID = "{FD34A370-115F-43CA-8D6F-BBD45FD6F828}";

        // Other Office applications
		public const string                             DAOID = "{00025E01-0000-0000-C000-000000000046}";
		public const string                             ADODBID = "{EF53050B-882E-4776-B643-EDA472E8E3F2}";
		public const string                             IEID = "{EAB22AC0-30C1-11CF-A7EB-0000C05BAE0B}";


        // Project kinds:
        public const string                             CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
        /// <summary>
        /// Project-kind values are braced upper-case strings; a string comparison against a kind
        /// read elsewhere only matches if it uses the same braces and either the same case or a
        /// case-insensitive comparison.
        /// </summary>
        public const string                             VBProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
        public const string                             VCProjectKind = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
        public const string                             JSharpProjectKind = "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}";
        public const string                             ChromeProjectKind = "{656346D9-4656-40DA-A068-22D5425D4639}";
        public const string                             DeploymentProjectKind = "{54435603-DBB4-11D2-8724-00A0C9A8B90C}";

        #endregion

		#region Registry Keys

        /// <summary>
        /// Template with two placeholders inserted as given: string.Format(obdelixAddInRegKey,
        /// "Excel", "My.Connect") yields Software\Microsoft\Office\Excel\AddIns\My.Connect. The
        /// path names no hive, so the caller decides whether it is opened under the current user or
        /// the local machine.
        /// </summary>
        public const string obdelixAddInRegKey = @"Software\Microsoft\Office\{0}\AddIns\{1}";
        /// <summary>
        /// The version segment is fixed at 12.0, so only {0} and {1} vary; formatting with "Word"
        /// and "X" gives Software\Microsoft\Office\12.0\Word\Document Inspectors\X.
        /// </summary>
        public const string obdelixDocInspectorRegKey = @"Software\Microsoft\Office\12.0\{0}\Document Inspectors\{1}";
        /// <summary>
        /// Leaves out the Office segment: formatting with "Visio" and "X" gives
        /// Software\Microsoft\Visio\AddIns\X.
        /// </summary>
        public const string obdelixMapPointAndVisioRegKey = @"Software\Microsoft\{0}\AddIns\{1}";
        /// <summary>
        /// {0} is followed by a literal .0, so callers pass only the major version: 12 gives
        /// Software\Microsoft\Office\12.0\Excel\Options, while passing "12.0" would produce the
        /// segment 12.0.0.
        /// </summary>
        public const string obdelixExcelAutomationAddInRegKey = @"Software\Microsoft\Office\{0}.0\Excel\Options";
        /// <summary>
        /// Same major-version rule: 14 yields Software\Microsoft\Office\14.0\Excel\Add-in Manager,
        /// where the last segment, spaces and hyphen included, is one key name.
        /// </summary>
        public const string obdelixExcelAddInManagerRegKey = @"Software\Microsoft\Office\{0}.0\Excel\Add-in Manager";
        /// <summary>
        /// Word counterpart of the Excel Options template, taking the same single major-version
        /// number.
        /// </summary>
        public const string obdelixWordAutomationAddInRegKey = @"Software\Microsoft\Office\{0}.0\Word\Options";
		#endregion

		#region COM Class Names

		// The ObroVik for Microsoft Office automatically creates the following classes 
		// for you on the run. They are used to get information about VB.NET application startup 
		// and shutdown and the behavior marked with the respective attributes.
		public const string                             obdelixOutlookApplicationEventsClassName = "Microsoft Outlook Events";
		/// <summary>
		/// Each class name is the application name between "Microsoft " and " Events" and contains
		/// spaces, so code matching on these names has to use the exact text, capitalisation
		/// included, whenever it compares ordinally.
		/// </summary>
		public const string                             obdelixWordApplicationEventsClassName = "Microsoft Word Events";
		public const string                             obdelixExcelApplicationEventsClassName = "Microsoft Excel Events";
		public const string                             obdelixProjectApplicationEventsClassName = "Microsoft Project Events";
		public const string                             obdelixPowerPointApplicationEventsClassName = "Microsoft PowerPoint Events";
		public const string                             obdelixVisioApplicationEventsClassName = "Microsoft Visio Events";
		public const string                             obdelixMapPointApplicationEventsClassName = "Microsoft MapPoint Events";
		public const string                             obdelixPublisherApplicationEventsClassName = "Microsoft Publisher Events";
		public const string                             obdelixFrontPageApplicationEventsClassName = "Microsoft FrontPage Events";
		public const string                             obdelixAccessApplicationEventsClassName = "Microsoft Access Events";
		/// <summary>
		/// InfoPath follows the same pattern here, while obdelixOfficeAppNames calls it "Microsoft
		/// Office InfoPath", so these names cannot be built by wrapping entries from that table.
		/// </summary>
		public const string                             obdelixInfoPathApplicationEventsClassName = "Microsoft InfoPath Events";

		#endregion

		#region Product Names

        /// <summary>
        /// Assembly display names for one library, one entry per version slot. In every *_PIANames
        /// array slot 0 holds the oldest assembly (Version=7.0.3300.0 here, 10.0.4504.0 for most
        /// others), then 11, 12, 14 and 15, so one index selects the same slot everywhere. static
        /// readonly fixes only the array reference: any code can still overwrite an element, and
        /// every reader then sees the change.
        /// </summary>
        public static readonly string[]                 Office_PIANames = new string[] {
                                                            "Office, Version=7.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                                                            "Office, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Office, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C" , 
                                                            "Office, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Office, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        /// <summary>
        /// Slot 0 carries a different public key token from slots 1 to 4, and slot 1 writes
        /// 71e9bce111e9429c in lower case while slots 2 to 4 use upper case; an ordinal string
        /// comparison with an assembly full name would treat the two casings as different.
        /// </summary>
        public static readonly string[]                 Excel_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.Excel, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.Excel, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.Excel, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Excel, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Excel, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        public static readonly string[]                 Word_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.Word, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.Word, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.Word, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Word, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Word, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        public static readonly string[]                 Outlook_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.Outlook, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.Outlook, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.Outlook, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Outlook, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Outlook, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        public static readonly string[]                 PowerPoint_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.PowerPoint, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.PowerPoint, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.PowerPoint, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C" , 
                                                            "Microsoft.Office.Interop.PowerPoint, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.PowerPoint, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        public static readonly string[]                 Access_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.Access, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.Access, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.Access, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Access, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Access, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        /// <summary>
        /// The simple name is Microsoft.Office.Interop.MSProject, not Project, so it cannot be
        /// derived from the field name or from obdelixOfficeAppKeys, whose entry is "MS Project".
        /// </summary>
        public static readonly string[]                 Project_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.MSProject, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.MSProject, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.MSProject, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.MSProject, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.MSProject, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        /// <summary>
        /// Only slots 0 and 1 hold names; slots 2 to 4 are empty strings, so a lookup at a later
        /// slot returns no assembly name and callers have to test for that before using the result.
        /// </summary>
        public static readonly string[]                 FrontPage_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.FrontPage, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.FrontPage, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            ""  , 
                                                            ""  ,
                                                            ""};

        /// <summary>
        /// Filled exactly like FrontPage_PIANames: names in slots 0 and 1, empty strings after.
        /// </summary>
        public static readonly string[]                 FrontPageEditor_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.FrontPageEditor, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.FrontPageEditor, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "" , 
                                                            "",
                                                            ""};

        public static readonly string[]                 Visio_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.Visio, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.Visio, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.Visio, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Visio, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Visio, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        /// <summary>
        /// Visio and Publisher both follow the full five-slot pattern of Excel_PIANames.
        /// </summary>
        public static readonly string[]                 Publisher_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.Publisher, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.Publisher, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.Publisher, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Publisher, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.Publisher, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        /// <summary>
        /// Full five-slot pattern, but the simple name Microsoft.Vbe.Interop lies outside the
        /// Microsoft.Office.Interop prefix shared by most of the other arrays, so a search by that
        /// prefix would miss it.
        /// </summary>
        public static readonly string[]                 Vbe_PIANames = new string[] {
                                                            "Microsoft.Vbe.Interop, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Vbe.Interop, Version=11.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Vbe.Interop, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Vbe.Interop, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Vbe.Interop, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        /// <summary>
        /// Slots 0 and 1 are empty, so the first usable name is at index 2.
        /// </summary>
        public static readonly string[]                 InfoPath_PIANames = new string[] {
                                                            "", 
                                                            "",
                                                            "Microsoft.Office.Interop.InfoPath, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.InfoPath, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "Microsoft.Office.Interop.InfoPath, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C"};

        /// <summary>
        /// Only slot 2 holds a name; every other index yields an empty string.
        /// </summary>
        public static readonly string[]                 InfoPathXml_PIANames = new string[] {
                                                            "",
                                                            "", 
                                                            "Microsoft.Office.Interop.InfoPath.Xml, Version=12.0.0.0, Culture=neutral, PublicKeyToken=71E9BCE111E9429C",
                                                            "",
                                                            ""};

        /// <summary>
        /// The first three slots repeat the same dao assembly at Version=10.0.4504.0, and slots 3
        /// and 4 switch to the simple name Microsoft.Office.Interop.Access.Dao, so this library's
        /// assembly name depends on the slot, not just its version.
        /// </summary>
        public static readonly string[]                 DAO_PIANames = new string[] {
                                                            "dao, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "dao, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "dao, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "Microsoft.Office.Interop.Access.Dao, Version=14.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c",
                                                            "Microsoft.Office.Interop.Access.Dao, Version=15.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c"};

        /// <summary>
        /// All five slots hold the same ADODB name at Version=7.0.3300.0, so the chosen slot makes
        /// no difference for this library.
        /// </summary>
        public static readonly string[]                 ADODB_PIANames = new string[] {
                                                            "ADODB, Version=7.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                                                            "ADODB, Version=7.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                                                            "ADODB, Version=7.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                                                            "ADODB, Version=7.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                                                            "ADODB, Version=7.0.3300.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"};

        /// <summary>
        /// Only slot 0 holds a name; slots 1 to 4 are empty.
        /// </summary>
        public static readonly string[]                 OWC_PIANames = new string[] {
                                                            "Microsoft.Office.Interop.Owc, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "",
                                                            "" , 
                                                            "",
                                                            ""};

        /// <summary>
        /// Like OWC_PIANames, filled only at slot 0, with the slot-0 public key token.
        /// </summary>
        public static readonly string[]                 MSCOMCtl_PIANames = new string[] {
                                                            "mscomctl, Version=10.0.4504.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35",
                                                            "",
                                                            "",
                                                            "",
                                                            ""};

		#endregion

		#region User Friendly Strings and Names

        /// <summary>
        /// Of the product name forms that follow, only obdelixProductInternalName on the next line
        /// appears inside the registry keys below; the other forms are used in none of them.
        /// </summary>
        public const string obdelixProductName = "ObroVik for Microsoft Office and .NET";
		public const string obdelixProductInternalName = "ObroVik 7 for Microsoft Office and .NET";
        public const string obdelixProductShortName = "ObroVik for Office and .NET";
        public const string obdelixProductResourcesName = "ObroVik for Microsoft Office Resources Library";
        /// <summary>
        /// These paths end with a backslash, so a subkey name is appended directly:
        /// obdelixProductRegKey + "X" ends in \X with no doubled separator. They begin with
        /// SOFTWARE in upper case where the templates above use Software; registry key names are
        /// case-insensitive, so both reach the same key.
        /// </summary>
        public const string obdelixProductRegKey = @"SOFTWARE\ObroVik\ObroVik 7 for Microsoft Office and .NET\";
        public const string obdelixProductTrialRegKey = @"SOFTWARE\ObroVik\OBDELIX NET 7 Trial\";
        /// <summary>
        /// Equals obdelixInstRegKey followed by obdelixProductInternalName and a backslash, but
        /// written out rather than concatenated, so changing either of those constants leaves this
        /// one as it is.
        /// </summary>
        public const string obdelixProductInstRegKey = @"SOFTWARE\ObroVik\InstalledProducts\ObroVik 7 for Microsoft Office and .NET\";
        public const string obdelixSettingsRegKey = @"SOFTWARE\ObroVik\User Settings\";
        /// <summary>
        /// Likewise equals obdelixSettingsRegKey plus obdelixProductInternalName and a backslash,
        /// spelled out in full.
        /// </summary>
        public const string obdelixProductSettingsRegKey = @"SOFTWARE\ObroVik\User Settings\ObroVik 7 for Microsoft Office and .NET\";
        /// <summary>
        /// The VB and C# install keys sit under the same InstalledProducts parent as
        /// obdelixProductInstRegKey but use product names that no constant here defines.
        /// </summary>
        public const string obdelixProductVBInstRegKey = @"SOFTWARE\ObroVik\InstalledProducts\ObroVik 7 for Microsoft Office and VB.NET\";
        public const string obdelixProductCSharpInstRegKey = @"SOFTWARE\ObroVik\InstalledProducts\ObroVik 7 for Microsoft Office and C#\";

		/// <summary>
		/// Index order is the mapping: 0 selects FIRSTSTART, 1 NORMAL and 2 UNINSTALL, and
		/// inserting an entry shifts every later index.
		/// </summary>
		public static readonly string[]                 obdelixStartModeNames = new string [] {"FIRSTSTART", "NORMAL", "UNINSTALL"};

		/// <summary>
		/// First of five parallel twelve-entry tables: names, registry keys, ProgIDs, interface IDs
		/// and process names. Index 0 stands for no application, and index n is the same
		/// application in each; index 6, for instance, reads "Microsoft Project", "MS Project",
		/// "MSProject.Application" and "msproject". Adding or reordering an application means
		/// editing all five tables at the same index.
		/// </summary>
		public static readonly string[]                 obdelixOfficeAppNames = new string [] {
            "(None)",
            "Excel",
            "Word",
            "Outlook",
            "PowerPoint",
            "Access",
            "Microsoft Project",
            "FrontPage",
            "Microsoft MapPoint",
            "Visio",
            "Microsoft Publisher",
            "Microsoft Office InfoPath"};

		/// <summary>
		/// Registry-key forms differ from the display names at indexes 6, 8, 10 and 11, where the
		/// Microsoft wording is shortened or dropped; "Microsoft MapPoint" becomes "MapPoint".
		/// </summary>
		public static readonly string[]				    obdelixOfficeAppKeys = new string [] {
            "(None)",
            "Excel",
            "Word",
            "Outlook",
            "PowerPoint",
            "Access",
            "MS Project",
            "FrontPage",
            "MapPoint",
            "Visio",
            "Publisher", 
            "InfoPath" };

		/// <summary>
		/// Index 9 uses Visio.InvisibleApp instead of an .Application name, and index 0 keeps the
		/// "(None)" placeholder, which is not a ProgID.
		/// </summary>
		public static readonly string[]                 obdelixOfficeProgIDs = new string [] {
            "(None)",
            "Excel.Application",
            "Word.Application",
            "Outlook.Application",
            "PowerPoint.Application",
            "Access.Application",
            "MSProject.Application",
            "FrontPage.Application",
            "MapPoint.Application",
            "Visio.InvisibleApp",
            "Publisher.Application", 
            "InfoPath.Application" };

		/// <summary>
		/// Braced interface IDs in the shared order, labelled by the trailing comments; entry 0 is
		/// the "(None)" text rather than a GUID, so passing it to new Guid throws a
		/// FormatException.
		/// </summary>
		public static readonly string[]                 obdelixOfficeIIDs = new string [] {
            "(None)",
            "{000208D5-0000-0000-C000-000000000046}",//Excel
            "{00020970-0000-0000-C000-000000000046}",//Word
            "{00063001-0000-0000-C000-000000000046}",//Outlook
            "{91493442-5A91-11CF-8700-00AA0060263B}",//PowerPoint
            "{68CCE6C0-6129-101B-AF4E-00AA003F0F07}",//Access
            "{00020AFF-0000-0000-C000-000000000046}",//MSProject
            "{04DF1014-7007-11D1-83BC-006097ABE675}",//FrontPage
            "{D6D389CE-1781-47A0-8984-4349687F65D6}",//MapPoint
            "{000D0700-0000-0000-C000-000000000046}",//Visio.IVisio
            "{0002123E-0000-0000-C000-000000000046}",//Publisher
            "{096CD72E-0786-11D1-95FA-0080C78EE3BB}" };//IXMLDOMDocument3

		/// <summary>
		/// Process names in the shared order, lower case and without the .exe extension; index 0 is
		/// an empty string here instead of "(None)", so a check for the placeholder text does not
		/// work on this table.
		/// </summary>
		public static readonly string[]                 obdelixOfficeProcessNames = new string[] {
			"",
			"excel",
			"winword",
			"outlook",
			"powerpnt",
			"msaccess",
			"msproject",
			"frontpage",
			"mappoint",
			"visio",
			"mspub",
			"infopath"
			};
		#endregion

        #region Various Unique IDs
        /// <summary>Project subtype Package id string</summary>
        public static readonly Guid guidProjectSubtypePkg = new Guid("{51A7043B-8099-407a-A56F-DD67A37CE205}");
        /// <summary>Project subtype CommandSet id string</summary>
        public static readonly Guid guidProjectSubtypeCmdSet = new Guid("{5B325B7D-354C-47bb-B97D-F8B896CB79B7}");
        /// <summary>
        /// Text form of guidProjectSubtypeCmdSet; the two are written separately, so a change to
        /// one must be copied to the other. Guid values cannot be C# constants, which is why the
        /// IDs in this region are static readonly fields.
        /// </summary>
        public static readonly string guidProjectSubtypeCmdSet_s = "{5B325B7D-354C-47bb-B97D-F8B896CB79B7}";

        /// <summary>Project subtype project factory id string</summary>
        public static readonly Guid guidProjectFactory = new Guid("{58E9A6B7-70DD-4d68-B672-C556CB364C7B}");
        /// <summary>Package id string</summary>
        public static readonly Guid guidOBDELIXPackagePkg = new Guid("{5F3E14E2-C83A-47D7-9679-ACD08147E061}");
        /// <summary>commandset id string</summary>
        public static readonly Guid guidOBDELIXPackageCmdSet = new Guid("{B0FCCA2D-C6A2-4f0c-B066-B63B5BD84BE1}");
        #endregion
    }
}
