/*
 * Generates a data-access source project from a DatabaseMap. Build clears the output folder and
 * calls TransformTemplateToSourceCode, which runs each template file of the chosen language
 * through the text translator. Build then starts a Visual Studio automation instance, and
 * UpdateProject creates a solution and project, adds references, copies support files and moves
 * the generated sources into the project. Progress and failures reach callers only as
 * NotifyMessage events; exceptions are caught and reported as messages rather than thrown. Callers
 * set DatabaseMap, Name, Location, Namespace, Templet and Language before calling Build.
 */
namespace Braritor.HyperDAL.Tools
{
    #region Using Directives
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Collections;
    using System.Globalization;
    using System.Resources;

    using Braritor.HyperDTT;
    using Braritor.Licensing.Client;

    using EnvDTE;
    using VSLangProj;
    using Microsoft.VisualBasic;
    #endregion

    /// <summary>
    /// Lớp HyperCodeBuilder dùng để phát sinh mã nguồn DAL cho cơ sở dữ liệu
    /// </summary>
    public class HyperCodeBuilder
    {
        #region Private Constant Fields
        private const string ENV_DLL_RESOURCE = "Braritor.HyperDAL.resources.dll";
        private const string LIC_DLL_RESOURCE = "Braritor.Licensing.Client.resources.dll";

        private const string DAL_DLL_FILENAME = "Braritor.HyperDAL.dll";
        private const string LIC_CL_DLL_FILENAME = "Braritor.Licensing.Client.dll";
        private const string DAL_LIC_FILENAME = "Braritor.HyperDAL.lic";
        private const string ASSEMBLY_INFO_FILENAME = "AssemblyInfo";

        private const string TEMPLATE_PATH = "TMP";
        private const string SOURCECODE_PATH = "SRC";

        private const string TEMPLET_PROJECT_DIR = @"Templets\Projects\";
        private const string TEMPLET_SOURCE_DIR = @"Templets\Source\";

        private const string CLASS_LIBRARY		= "ClassLibrary";

        private const string APP_NAMESPACE		= "APP_NAMESPACE";
        private const string DATABASE_MAP		= "DATABASE_MAP";
        private const string TABLE_MAP			= "TABLE_MAP";
        /// <summary>
        /// File-name marker for per-table templates: any template whose file name contains it
        /// produces one output file per table map instead of a single file.
        /// </summary>
        private const string TABLE_MAP_			= "_TABLE_MAP_";
        #endregion
        #region Private Fields
        /// <summary>
        /// Private backing delegate for NotifyMessage; it is null while nothing is subscribed,
        /// which Notify checks before raising.
        /// </summary>
        private NotifyEventHandler NotifyEvent;

        private DatabaseMap _DatabaseMap;
        private string _Name;
        private string _Location;
        private string _Namespace;
        private string _Templet;

        /// <summary>
        /// Only VB_NET is tested explicitly; every other value is treated as C# wherever an
        /// extension or project type is chosen.
        /// </summary>
        private LanguageKind _LanguageKind;

        /// <summary>
        /// Holds the Visual Studio automation object only during Build; it is set back to null
        /// after Quit on both the success and failure paths.
        /// </summary>
        private EnvDTE.DTE myDTE;
        /// <summary>
        /// Assigned by UpdateProject and read afterwards by Build to set the solution's startup
        /// project.
        /// </summary>
        private EnvDTE.Project newPrj;

        /// <summary>
        /// Supplies the localized Resources used for every message and the License consulted for
        /// the trial table limit.
        /// </summary>
        private frmCodeBuilder m_oCodeBuilder;
        #endregion
        #region Public Constructors
        /// <summary>
        /// Constructor mặc định
        /// </summary>
        public HyperCodeBuilder(frmCodeBuilder codeBuilder)
        {
            // Empty defaults: Location stays "" with no trailing backslash until the Location
            // setter runs, so path concatenations assume the caller has set it.
            this._DatabaseMap = null;
            this._Name = "";
            this._Location = "";
            this._Namespace = "";
            this._LanguageKind = LanguageKind.CS_NET;
            this._Templet = "";

            this.myDTE = null;
            this.newPrj = null;
            this.m_oCodeBuilder = codeBuilder;
        }
        #endregion
        #region Public Events
        /// <summary>
        /// Định nghĩa sự kiện thông báo tiến trình phát sinh mã nguồn
        /// </summary>
        public event NotifyEventHandler NotifyMessage
        {
            // Explicit accessors simply forward subscriptions to the private delegate that Notify
            // invokes.
            add
            {
                NotifyEvent += value;
            }
            remove
            {
                NotifyEvent -= value;
            }
        }
        #endregion

        #region Public Enum LanguageKind
        // Enum define .NET Language
        /// <summary>
        /// Enum mô tả ngôn ngữ
        /// </summary>
        public enum LanguageKind
        {
            /// <summary>
            /// CSharp .NET
            /// </summary>
            CS_NET = 0,
            /// <summary>
            /// VB - .NET
            /// </summary>
            VB_NET = 1
        }
        #endregion

        #region Methods
        /// <summary>
        /// Phát sinh DAL
        /// </summary>
        public void Build()
        {
            // Without a database map nothing is generated; only the error message is sent.
            if (_DatabaseMap != null)
            {
                Notify(frmCodeBuilder.Resources.GetString("generate_source_code_begin", CultureInfo.CurrentCulture));
                Notify("");

                try
                {
                    // An existing output folder is emptied of files and subfolders but kept; any
                    // IO error is swallowed, so a locked file can leave old content behind and
                    // later copies into it may fail.
                    if (Directory.Exists(_Location) == false)
                        Directory.CreateDirectory(_Location);
                    else
                    {
                        // Xoa sourcecode
                        foreach (string item in Directory.GetFiles(_Location))
                            File.Delete(item);

                        foreach (string item in Directory.GetDirectories(_Location))
                            Directory.Delete(item, true);
                    }
                }
                catch
                {
                }

                Notify(frmCodeBuilder.Resources.GetString("create_new_generate_directory_end", CultureInfo.CurrentCulture));
                Notify("");

                // A failed transform is reported, but Build still goes on to create the Visual
                // Studio project.
                if (!TransformTemplateToSourceCode())
                {
                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString("create_new_project_error", CultureInfo.CurrentCulture));
                }
                else
                {
                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1893987397), CultureInfo.CurrentCulture));
                }

                Notify("");
                Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1880817205), CultureInfo.CurrentCulture));

                try
                {
                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString("create_new_project_begin", CultureInfo.CurrentCulture));
                    Notify("");

                    // Late-bound COM creation by ProgID; if that class cannot be created,
                    // CreateObject throws, so control reaches the catch below and the generic
                    // error is reported, while the null test covers a null return.
                    myDTE= (DTE)Microsoft.VisualBasic.Interaction.CreateObject("VisualStudio.DTE.7.1", "");
                    if (myDTE == null)
                    {
                        Notify(frmCodeBuilder.Resources.GetString("create_new_project_error_not_found_vs", CultureInfo.CurrentCulture));
                        Notify("");
                        Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 725309602), CultureInfo.CurrentCulture));
                        Notify("");
                        Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 286140860), CultureInfo.CurrentCulture));
                        return;
                    }

                    Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 694937476), CultureInfo.CurrentCulture));
                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 2139403258), CultureInfo.CurrentCulture));
                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1259530011), CultureInfo.CurrentCulture));
                    Notify("");

                    // Keeps the automation instance from showing dialogs while it runs unattended.
                    myDTE.SuppressUI = true;

                    if (!UpdateProject())
                    {
                        Notify(frmCodeBuilder.Resources.GetString("update_project_error", CultureInfo.CurrentCulture));
                    }
                    else
                    {
                        // newPrj is set only when UpdateProject got past AddFromTemplate, which is
                        // guaranteed on this branch because it returned true. The solution file is
                        // Location + Name + ".sln", e.g. "C:\Out\" and "Shop" give
                        // "C:\Out\Shop.sln".
                        myDTE.Solution.SolutionBuild.StartupProjects = newPrj.UniqueName;
                        myDTE.Solution.SaveAs(_Location + Name + ".sln");

                        Notify(frmCodeBuilder.Resources.GetString("create_new_project_end", CultureInfo.CurrentCulture));
                    }

                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1713041349), CultureInfo.CurrentCulture));
                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString("generate_source_code_end", CultureInfo.CurrentCulture));

                    // Close VisualStudio.NET
                    this.myDTE.Quit();
                    // Clearing the field after Quit lets the catch block below skip a second Quit
                    // if a later step throws.
                    this.myDTE = null;
                }
                catch
                {
                    // Close VisualStudio.NET
                    if (this.myDTE != null)
                    {
                        // Quit is also needed on the error path; otherwise the automation instance
                        // started above stays running.
                        this.myDTE.Quit();
                        this.myDTE = null;
                    }

                    Notify("");
                    Notify(frmCodeBuilder.Resources.GetString("generate_source_code_error", CultureInfo.CurrentCulture));
                }
            }
            else
                Notify(frmCodeBuilder.Resources.GetString("generate_source_code_error", CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Creates the solution and project and fills the project, returning false on any
        /// exception. Work already done (solution created, files copied) is not undone, so a
        /// failure leaves a partly built output folder.
        /// </summary>
        private bool UpdateProject()
        {
            try
            {
                Solution newSolutions = this.myDTE.Solution;
                newSolutions.Create(_Location, Name);

                // Generated sources and the project file live in the SRC subfolder of Location,
                // e.g. "C:\Out\SRC\".
                string srcCodesFolder = _Location + SOURCECODE_PATH + "\\";

                // The project template file sits under the application's base directory; only its
                // extension depends on the language.
                string prjTemplateName = System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 1174654396);
                switch (this._LanguageKind)
                {
                    case LanguageKind.VB_NET:
                        prjTemplateName += ".vbproj";
                        break;
                    default:
                        prjTemplateName += ".csproj";
                        break;
                }

                // With Exclusive set to false the new project is added to the solution just
                // created rather than replacing it.
                newPrj = newSolutions.AddFromTemplate(prjTemplateName, srcCodesFolder, Name, false);

                // If the project object is not a VSProject, the cast gives null and the next line
                // throws, which the outer catch turns into a false result.
                VSProject vsproj = newPrj.Object as VSProject;
                vsproj.References.Add(TextDecoder.Decode("", 2126556492));
                vsproj.References.Add(TextDecoder.Decode("", 1844516147));
                vsproj.References.Add(TextDecoder.Decode("", 937421584));

                System.IO.Directory.CreateDirectory(_Location + TextDecoder.Decode("", 838000621));
                System.IO.Directory.CreateDirectory(_Location + TextDecoder.Decode("", 1063811553));

                string resFilename = System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 1164007707);
                string _filename = _Location + TextDecoder.Decode("", 256974786);
                // File.Copy is called without overwrite, so it throws if the target already
                // exists; Build's earlier cleanup of Location normally prevents that, and any
                // throw aborts the whole update.
                File.Copy(resFilename, _filename);

                resFilename = System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 183201084);
                _filename = _Location + TextDecoder.Decode("", 1260435122);
                File.Copy(resFilename, _filename);

                resFilename = System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 1139982996);
                _filename = _Location + TextDecoder.Decode("", 1522280948);
                File.Copy(resFilename, _filename);

                resFilename = System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 1605307776);
                _filename = _Location + TextDecoder.Decode("", 806929639);
                File.Copy(resFilename, _filename);

                resFilename = System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 964486217);
                _filename = _Location + TextDecoder.Decode("", 206611055);
                File.Copy(resFilename, _filename);

                // The reference points at one of the files just copied into Location, so these
                // copies must come first.
                vsproj.References.Add(_Location + TextDecoder.Decode("", 948594640));

                // The AssemblyInfo name gets a language-specific suffix, then is copied from the
                // application folder into SRC and added to the project.
                string assemblyInfoFile = TextDecoder.Decode("", 705024686);
                switch (this._LanguageKind)
                {
                    case LanguageKind.VB_NET:
                        assemblyInfoFile += TextDecoder.Decode("", 1853370061);
                        break;
                    default:
                        assemblyInfoFile += TextDecoder.Decode("", 1979610988);
                        break;
                }

                File.Copy(System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 488675779) + assemblyInfoFile, srcCodesFolder + assemblyInfoFile);
                newPrj.ProjectItems.AddFromFile(srcCodesFolder + assemblyInfoFile);

                // Moves the translator output into SRC and adds each file to the project; the
                // first failure silently stops the remaining moves while the project is still
                // saved below.
                try
                {
                    string[] filePaths = Directory.GetFiles(_Location + TextDecoder.Decode("", 261433495));
                    foreach (string filePath in filePaths)
                    {
                        string fileName = Path.GetFileName(filePath);
                        // File.Move throws if a file of that name already exists in SRC, which
                        // ends the loop through the empty catch.
                        File.Move(filePath, srcCodesFolder + fileName);
                        newPrj.ProjectItems.AddFromFile(srcCodesFolder + fileName);
                    }
                }
                catch
                {
                }

                newPrj.Save(this.newPrj.FileName);
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Chuyển đổi template sang mã nguồn
        /// </summary>
        /// <returns>Kết quả chuyển đổi</returns>
        private bool TransformTemplateToSourceCode()
        {
            // i counts table maps within one per-table template and is reset per template;
            // iSuccess and iErrors count every output file across all templates.
            int i = 0;
            int iSuccess = 0;
            int iErrors = 0;

            TranslatorOptions options;

            string templateDir;
            string targetDir;
            string pathName;
            string targetFile;
            string tableFile;
            string[] filePaths;

            string message = "";
            string extension = "";
            // Zero means no table limit; only a trial license can set it above zero.
            int iMAX = 0;

            // The translator output folder is created or emptied of files (subfolders are left);
            // errors here are ignored.
            targetDir = _Location + TextDecoder.Decode("", 84875615);
            try
            {
                if (!Directory.Exists(targetDir))
                    Directory.CreateDirectory(targetDir);
                else
                {
                    foreach (string item in Directory.GetFiles(targetDir))
                        File.Delete(item);
                }
            }
            catch
            {
            }

            // Template folder: application base directory, a fixed segment, the chosen Templet
            // name and another fixed segment.
            templateDir = System.AppDomain.CurrentDomain.BaseDirectory + TextDecoder.Decode("", 1954928139) + _Templet + TextDecoder.Decode("", 133442876);
            filePaths = null;

            Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 20284915), CultureInfo.CurrentCulture));
            Notify("");

            try
            {
                extension = "";
                // Only top-level template files whose extension matches the language are picked
                // up; GetFiles here does not search subfolders.
                switch (this._LanguageKind)
                {
                    case LanguageKind.VB_NET:
                        extension = @"*.vb";
                        break;
                    default:
                        extension = @"*.cs";
                        break;
                }

                filePaths = Directory.GetFiles(templateDir, extension);
                Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1305013917), CultureInfo.CurrentCulture));
                Notify("");

                foreach (string item in filePaths)
                    Notify(TextDecoder.Decode("", 589108360) + Path.GetFileName(item));

                Notify("");
            }
            catch
            {
                // A missing template folder makes GetFiles throw, leaving filePaths null and
                // ending the transform with false; an existing but empty folder gives an empty
                // array instead, so the loop does nothing and the method returns true.
                filePaths = null;
            }

            if (filePaths == null)
            {
                Notify("");
                Notify(frmCodeBuilder.Resources.GetString("generate_source_code_error_not_found_template", CultureInfo.CurrentCulture));
                Notify("");
                Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 700801407), CultureInfo.CurrentCulture));
                return false;
            }

            Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 525980652), CultureInfo.CurrentCulture));
            Notify("");

            options = new TranslatorOptions();

            // Only bare file names are passed to TranslateFromFile below; the template and output
            // folders reach the translator through these options.
            options.SaveSource = false;
            options.WorkPath = templateDir;
            options.OutputPath = targetDir;

            // Domain entries are the values shared by every template: the namespace under
            // "appNamespace" and the whole database map under a second key.
            options.Domain["appNamespace"] = _Namespace;

            options.Domain[TextDecoder.Decode("", 107733573)] = _DatabaseMap;

            tableFile = "";
            targetFile = "";
            pathName = "";

            try
            {
                // For a trial license, the license value stored under "IsTrial" is converted to
                // the table limit; any failure leaves iMAX at 0, meaning no limit.
                if (m_oCodeBuilder.License.IsTrial)
                {
                    object expValue = m_oCodeBuilder.License["IsTrial"];
                    if (expValue != null)
                        iMAX = Convert.ToInt32(expValue);
                }
            }
            catch
            {
            }

            foreach (string item in filePaths)
            {
                try
                {
                    targetFile = Path.GetFileName(item);
                }
                catch
                {
                }

                // Per-table template: its output is translated once per table map with that map
                // placed in the options' Input, and continue skips the single-file path below.
                if (targetFile.IndexOf(TABLE_MAP_) >= 0)
                {
                    i = 0;
                    foreach (TableMap tableMap in _DatabaseMap.TableMaps)
                    {
                        // With iMAX 3 and five table maps, i becomes 1, 2 and 3 for the first
                        // three, then 4 exceeds the limit and the loop stops, so only three files
                        // come from this template.
                        if (iMAX > 0)
                        {
                            i++;
                            if (i > iMAX)
                                break;
                        }

                        options.Input[TextDecoder.Decode("", 934848545)] = tableMap;
                        // The placeholder in the template file name is replaced with the table
                        // name, so each table gets its own output file name.
                        tableFile = targetFile.Replace(TextDecoder.Decode("", 1581456689), tableMap.Name);

                        try
                        {
                            // The output name is the file name without its extension plus the
                            // language extension, e.g. "Orders.cs" becomes "Orders" + ".cs".
                            pathName = Path.GetFileNameWithoutExtension(tableFile);
                        }
                        catch
                        {
                        }

                        switch (this._LanguageKind)
                        {
                            case LanguageKind.VB_NET:
                                pathName += ".vb";
                                break;
                            default:
                                pathName += ".cs";
                                break;
                        }

                        // Each result is counted and reported on its own; one failed file does not
                        // stop the others.
                        if (TextTranslatorMgr.Translator.TranslateFromFile(options, targetFile, pathName))
                        {
                            iSuccess++;
                            Notify("   - " + pathName + frmCodeBuilder.Resources.GetString("create_new_file_info", CultureInfo.CurrentCulture));
                        }
                        else
                        {
                            iErrors++;
                            Notify(TextDecoder.Decode("", 113586998) + pathName + frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1405311618), CultureInfo.CurrentCulture));
                        }
                    }

                    continue;
                }

                // Ordinary templates yield exactly one output file, named after the template with
                // the language extension.
                try
                {
                    pathName = Path.GetFileNameWithoutExtension(targetFile);
                }
                catch
                {
                }

                switch (this._LanguageKind)
                {
                    case LanguageKind.VB_NET:
                        pathName +=  ".vb";
                        break;
                    default:
                        pathName += ".cs";
                        break;
                }

                if (TextTranslatorMgr.Translator.TranslateFromFile(options, targetFile, pathName))
                {
                    iSuccess++;
                    Notify("   - " + pathName + frmCodeBuilder.Resources.GetString("create_new_file_info", CultureInfo.CurrentCulture));
                }
                else
                {
                    iErrors++;
                    Notify(TextDecoder.Decode("", 737120151) + pathName + frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1893684642), CultureInfo.CurrentCulture));
                }
            }

            Notify("");
            Notify(frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1312642828), CultureInfo.CurrentCulture));
            Notify("");

            // Summary line that combines the success and error counts with localized text.
            message = string.Concat(new string[] {
                TextDecoder.Decode("", 913543697),
                iSuccess.ToString(),
                frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 509280282), CultureInfo.CurrentCulture),
                iErrors.ToString(),
                frmCodeBuilder.Resources.GetString(TextDecoder.Decode("", 1866208965), CultureInfo.CurrentCulture)
            });

            Notify(message);
            // True unless every translation failed: 0 successes and 2 errors gives false, 1
            // success and 5 errors gives true, and 0 and 0 gives true.
            return iSuccess > 0 || iErrors == 0;
        }

        /// <summary>
        /// Raises NotifyMessage on the caller's thread with the text wrapped in NotifyEventArgs;
        /// with no subscribers the message is dropped.
        /// </summary>
        private void Notify(string info)
        {
            if (NotifyEvent != null)
            {
                NotifyEventArgs e = new NotifyEventArgs(info);
                NotifyEvent(this, e);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Map lớp database
        /// </summary>
        public DatabaseMap DatabaseMap
        {
            get
            {
                return this._DatabaseMap;
            }
            set
            {
                this._DatabaseMap = value;
            }
        }
        /// <summary>
        /// Tên dự án phát sinh
        /// </summary>
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // Used as the solution name, the project name and the .sln file name.
                this._Name = value;
            }
        }
        /// <summary>
        /// Vị trí thư mục phát sinh
        /// </summary>
        public string Location
        {
            get
            {
                return this._Location;
            }
            set
            {
                // The value is stored before the check, so a null value is kept and EndsWith then
                // throws a NullReferenceException.
                this._Location = value;

                // Guarantees a trailing backslash for the path concatenations in this class, e.g.
                // "C:\Out" is stored as "C:\Out\".
                if (!value.EndsWith(@"\"))
                    this._Location += @"\";
            }
        }
        /// <summary>
        /// Namespace của mã nguồn phát sinh
        /// </summary>
        public string Namespace
        {
            get
            {
                return this._Namespace;
            }
            set
            {
                // Passed to every template through the "appNamespace" domain entry.
                this._Namespace = value;
            }
        }

        /// <summary>
        /// Templet
        /// </summary>
        public string Templet
        {
            get
            {
                return this._Templet;
            }

            set
            {
                // Names the subfolder of the template directory whose files are translated.
                this._Templet = value;
            }
        }

        /// <summary>
        /// Language
        /// </summary>
        public LanguageKind Language
        {
            get
            {
                return this._LanguageKind;
            }
            set
            {
                // Selects the template file filter, the output extension, the project template
                // type and the AssemblyInfo variant.
                this._LanguageKind = value;
            }
        }
        #endregion
    }
}
