/*
 * Holds a set of named database maps that are read from and written to an XML settings file. It
 * also keeps the name of the default map and an optional linked reference file. The static
 * constructor builds two instances: one gated by the design-time license flag and one by the
 * runtime flag. Each document and map operation first checks the matching flag and returns false
 * or does nothing when that flag is off. LoadDocument clears the instance, reads the root
 * attributes, links the reference file, then loads each Catalog element. The editing methods set
 * IsDirty, and a successful load or save clears it.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.IO;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL
{
    /// <summary>
    /// DatabaseMatMgr 是 SmartDMX.NET 的主要連結部分，您可從程式中呼叫 Singleton Pattern
    /// </summary>
    [LicenseProvider( typeof( SmartLicenseProvider ) )]
    public class DatabaseMapMgr : System.MarshalByRefObject, IDisposable
    {

        const string DMX_FILE_EXT = "dmx";
        const string XML_ELEMENT_NAME = "name";
        const string XML_ELEMENT_DEFAULT = "default";
        const string XML_ELEMENT_REFERENCE = "reference";


        /// <summary>
        /// Shared by every instance and read by GetMarkName: PreMark and SufMark wrap a name, and
        /// AlwaysMark forces wrapping even for names without a dot.
        /// </summary>
        private static string pPreMark;
        private static string pSufMark;
        private static bool pAlwaysMark;

        /// <summary>
        /// 預設系統 Singleton 物件
        /// </summary>
        private static DatabaseMapMgr pDefaultMgr;

        /// <summary>
        /// 使用者系統 Singleton 物件，使用者可複寫方法(e.g. DoBeforePersisted)，自訂DAL的功能。
        /// </summary>
        private static DatabaseMapMgr pDatabaseMapMgr;


        #region Private Attributes

        /// <summary>
        /// 代表目前的 DatabaseMapMgr 物件，是否有任何的變更宣告。
        /// </summary>
        private bool pIsDirty;

        /// <summary>
        /// 儲存 DatabaseMapMgr 目前檔案名稱。
        /// </summary>
        private string pFileName;

        /// <summary>
        /// 儲存 DatabaseMapMgr 是否有連結『POBls.MyDatabaseSection』設定檔。
        /// </summary>
        private string pReferenceFile;


        /// <summary>
        /// 儲存預設連結的 Catalog 名稱。
        /// </summary>
        private string pDefault;


        /// <summary>
        /// DatabaseMaplist Collection 用來存放所有有 Register 的 DatabaseMap 的 Instance。
        /// </summary>
        private DatabaseMapCollection pDatabaseMaps;

        /// <summary>
        /// Set at construction; true makes every license check read AllowRuntime, and false makes
        /// it read AllowDesigntime.
        /// </summary>
        private bool pIsRuntime;

        /// <summary>
        /// Lets Dispose run its work at most once, whether Dispose or the finalizer gets there
        /// first.
        /// </summary>
        private bool pIsDisposed;
        
        /// <summary>
        /// Obtained from LicenseManager.Validate in the constructor and released in Dispose; the
        /// gated operations read its AllowRuntime or AllowDesigntime flag.
        /// </summary>
        private SmartLicense pLicense;

        #endregion


        #region Constructors and Destructors

        /// <summary>
        /// Runs once before the type is first used, so both singletons and both license validations
        /// exist before DefaultMgr or RuntimeMgr is read; if validation throws here, the type fails
        /// to initialize.
        /// </summary>
        static DatabaseMapMgr()
        {
            pPreMark = string.Intern("");
            pSufMark = string.Intern("");
            pAlwaysMark = false; //can set to one! it will overwrite others config

            //		Mark these two line, it will cause a Exception.
            pDefaultMgr = null;
            pDatabaseMapMgr = null;

            if( pDefaultMgr == null )
            {
                // The design-time instance returned by DefaultMgr.
                pDefaultMgr = new DatabaseMapMgr( false );
            }
            if( pDatabaseMapMgr == null )
            {
                // The runtime instance returned by RuntimeMgr and filled by LoadDefaultDocument.
                pDatabaseMapMgr = new DatabaseMapMgr( true );
            }
        }

        // Singleton Pattern 取得系統使用之預設 DatabaseMapMgr 實體，這個方法可以取得 DatabaseMapMgr 的平行唯一物件。
        public static DatabaseMapMgr DefaultMgr
        {
            get
            {
                // Returns the instance built with isRuntime false, so its operations are gated by
                // AllowDesigntime.
                return DatabaseMapMgr.pDefaultMgr;
            }
        }

        // Singleton Pattern 取得系統使用之預設 DatabaseMapMgr 實體，這個方法可以取得 DatabaseMapMgr 的平行唯一物件。
        internal static DatabaseMapMgr RuntimeMgr
        {
            get
            {
                // Returns the instance built with isRuntime true, the same one LoadDefaultDocument
                // loads into.
                return DatabaseMapMgr.pDatabaseMapMgr;
            }
        }

        #endregion

        #region Public Attributes

        /// <summary>
        /// 取得或設定當子跳表欄位名稱，不符合時，戴標記符號。
        /// </summary>
        public static bool AlwaysMark
        {
            get
            {
                return pAlwaysMark;
            }
            set
            {
                pAlwaysMark = value;
            }
        }


        public static string PreMark
        {
            get
            {
                return pPreMark;
            }
            set
            {
                pPreMark = value;
            }
        }


        public static string SufMark
        {
            get
            {
                return pSufMark;
            }
            set
            {
                pSufMark = value;
            }
        }


        /// <summary>
        /// Wraps the name in PreMark and SufMark when AlwaysMark is on or the name contains a dot,
        /// unless the name already starts with PreMark, so marking twice does not double the marks.
        /// For example, with PreMark [ and SufMark ] and AlwaysMark off, dbo.Orders becomes
        /// [dbo.Orders], [dbo.Orders] comes back unchanged, and Orders comes back as is. A null
        /// name throws.
        /// </summary>
        public static string GetMarkName( string name )
        {
            string returnVal = "";

            if( AlwaysMark || name.IndexOf( "." ) != -1 )
            {
                if( !name.StartsWith( pPreMark ) )
                {
                    returnVal = pPreMark + name + pSufMark;
                }
                else
                {
                    returnVal = name;
                }
                return returnVal;
            }

            returnVal = name;

            return returnVal;
        }



        /// <summary>
        /// Replaces every space with an underscore, so Order Detail becomes Order_Detail; other
        /// characters are kept, and a null name throws.
        /// </summary>
        public static string GetTokenName( string name )
        {
            string returnVal = "";

            returnVal = name.Replace( ' ', '_' );

            return returnVal;
        }


        /// <summary>
        /// 以應用程式名稱載入執行階段的 DatabaseMapMgr 檔資料。
        /// </summary>
        internal static bool LoadDefaultDocument()
        {
            // Passing null makes the overload derive the file name from the app domain's friendly
            // name.
            return LoadDefaultDocument( null );
        }


        /// <summary>
        /// 載入執行階段的 DatabaseMapMgr 檔資料，未指定檔名時以應用程式名稱為準。
        /// </summary>
        internal static bool LoadDefaultDocument( string fileName )
        {
            string documentName = "";

            if( fileName == null )
            {
                // The friendly name of an executable's domain is normally its file name; changing
                // its extension gives a bare name that FormAbsoluteFileName later places in the
                // application base directory.
                documentName = Path.ChangeExtension( System.AppDomain.CurrentDomain.FriendlyName, string.Intern( "" ) );
            }
            else
            {
                documentName = fileName;
            }

            if( pDatabaseMapMgr == null )
            {
                return false;
            }
            // Loads into the runtime singleton only; the design-time instance returned by
            // DefaultMgr is not touched.
            return pDatabaseMapMgr.LoadDocument( documentName );
        }


        #endregion


        #region Public Properties

        /// <summary>
        /// 取得否 DatabaseMapMgr 物件已經被更改。
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return pIsDirty;
            }
        }

        /// <summary>
        /// 取得目前 DatabaseMapMgr 物件檔案名稱。
        /// </summary>
        public string FileName
        {
            get
            {
                return pFileName;
            }
        }


        /// <summary>
        /// 取得 DatabaseMapMgr 參照的外部檔案名稱。
        /// </summary>
        public string ReferenceFile
        {
            get
            {
                return pReferenceFile;
            }
        }


        /// <summary>
        /// 取得或設定當某一 DatabaseMap 物件類別沒有特別指定連結設定時，所要使用的 DatabaseMap Name。
        /// </summary>
        public string Default
        {
            get
            {
                return pDefault;
            }
            set
            {
                // A null value is ignored, an empty value clears the default, and any other value
                // is accepted only when a map of that name is registered; a rejected value leaves
                // both Default and IsDirty unchanged.
                if( value != null )
                {
                    if( value != "" )
                    {
                        if( this.pDatabaseMaps.ContainsName( value ) )
                        {
                            pDefault = value;
                            this.pIsDirty = true;
                        }
                    }
                    else
                    {
                        pDefault = value;
                        this.pIsDirty = true;
                    }
                }
            }
        }




        /// <summary>
        /// 取得所有註冊的 DatabaseMap 集合。
        /// </summary>
        public DatabaseMapCollection DatabaseMaps
        {
            get
            {
                return pDatabaseMaps;
            }
        }

        #endregion


        #region SmartDMX Interface	

        /// <summary>
        /// Private, so instances come only from the static constructor. LicenseManager.Validate
        /// throws when no license can be granted, so construction fails in that case; the result is
        /// kept only if it is a SmartLicense.
        /// </summary>
        private DatabaseMapMgr( bool isRuntime )
        {
            this.pIsDisposed = false;

            pIsDirty = false;
            pFileName = "";
            pReferenceFile = "";

            this.pLicense = LicenseManager.Validate( typeof( DatabaseMapMgr ), this ) as SmartLicense;


            this.pDefault = "";
            this.pDatabaseMaps = new DatabaseMapCollection();

            this.pIsRuntime = isRuntime;
        }


        /// <summary>
        /// 刪除此 DatabaseMapMgr 物件資料。
        /// </summary>
        public void NewDocument()
        {
            // This is the same license gate the other operations use; when the flag is off, the
            // current contents are kept.
            if( this.pIsRuntime )
            {
                if( !this.pLicense.AllowRuntime )
                    return;
            }
            else
            {
                if( !this.pLicense.AllowDesigntime )
                    return;
            }

            // Resets to an unsaved, unlinked, empty and clean state; LoadDocument relies on this
            // before it links the reference file.
            pIsDirty = false;
            pFileName = "";
            pReferenceFile = "";
            this.pDefault = "";
            this.pDatabaseMaps.Clear();
        }

        /// <summary>
        /// 載入 DatabaseMapMgr 檔資料。
        /// </summary>
        public bool LoadDocument( string fileName )
        {
            // Any exception not handled by the inner blocks ends here and returns false.
            // NewDocument runs before the file is read, so a failure after that point returns
            // false with the previous contents already cleared.
            try
            {
                if( this.pIsRuntime )
                {
                    if( !this.pLicense.AllowRuntime )
                        return false;
                }
                else
                {
                    if( !this.pLicense.AllowDesigntime )
                        return false;
                }

                XmlNode defaultNode;
                XmlDocument Doc;
                defaultNode = null;
                string absoluteFileName;

                // Relative names are resolved against the application base directory, and a
                // missing directory is created even though the file is only being read.
                absoluteFileName = FormAbsoluteFileName( fileName );

                // The clearing has to come before LinkConnectionSettingFile, which accepts a file
                // only when no reference is linked yet.
                this.NewDocument();

                Doc = new XmlDocument();
                // With no resolver set, external resources that the file refers to, such as a DTD,
                // are not fetched.
                Doc.XmlResolver = null;
                Doc.Load( absoluteFileName );

                defaultNode = Doc.SelectSingleNode( string.Intern( "" ) );

                // 載入連結的外部檔案名稱
                string connectionSettingFile;
                connectionSettingFile = "";
                try
                {
                    // A missing attribute yields a null XmlAttribute, so .Value throws; the catch
                    // records both messages and carries on with no reference file.
                    connectionSettingFile = defaultNode.Attributes[ string.Intern( "reference" ) ].Value;
                }
                catch( System.Exception e )
                {
                    PersistenceBroker.PushMessage( e.Message );
                    PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "ReferenceFileNotFound" ), System.Globalization.CultureInfo.CurrentCulture ) );
                    connectionSettingFile = "";
                }

                // 載入預設連結 Catalog 名稱
                try
                {
                    // The name is taken as stored, without the registered-name check that the
                    // Default setter applies; a missing attribute falls back to no default.
                    this.pDefault = defaultNode.Attributes[ string.Intern( "DefaultMap" ) ].Value;
                }
                catch( System.Exception e )
                {
                    PersistenceBroker.PushMessage( e.Message );
                    PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "AttributeDefaultNotFound" ), System.Globalization.CultureInfo.CurrentCulture ) );
                    this.pDefault = "";
                }

                // 取得連結的外部檔案
                this.LinkConnectionSettingFile( connectionSettingFile );

                // 依次載入每一個 DatabaseMap 物件
                XmlNodeList elements;
                // Each Catalog element directly under the SmartDMX root becomes one map, in
                // document order.
                elements = Doc.SelectNodes( string.Intern( "SmartDMX/Catalog" ) );

                foreach( XmlNode child in elements )
                {
                    // Errors are caught per element, so a bad Catalog is reported and skipped
                    // while the rest still load.
                    try
                    {
                        DatabaseMap databaseMap;
                        string mapName;
                        XmlAttribute nameAttribute;
                        mapName = "";
                        nameAttribute = child.Attributes[ string.Intern( "name" ) ];
                        // A Catalog without a name attribute is passed to CreateDatabaseMap with
                        // an empty name.
                        if(nameAttribute == null)
                        {
                            mapName = "";
                        }
                        else
                        {
                            mapName = nameAttribute.Value;
                        }
                        databaseMap = DatabaseMap.CreateDatabaseMap( mapName );
                        // A null from the factory skips the element. Unlike AddDatabaseMap, this
                        // path makes no duplicate-name check and does not make the first map the
                        // default.
                        if( databaseMap != null )
                        {
                            databaseMap.LoadXml( child );
                            this.pDatabaseMaps.Add( databaseMap );
                        }
                    }
                    catch( System.Exception e2 )
                    {
                        PersistenceBroker.PushMessage( e2.Message );
                        PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "CreateCatalogError" ), System.Globalization.CultureInfo.CurrentCulture ) );
                    }
                }

                // Linking the reference file above set IsDirty, so it is cleared again here;
                // FileName keeps the name as given rather than the resolved absolute path.
                this.pIsDirty = false;
                this.pFileName = fileName;
            }
            catch( System.Exception e )
            {
                PersistenceBroker.PushMessage( e.Message );
                PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "LoadConfigError" ), System.Globalization.CultureInfo.CurrentCulture ) );
                return false;
            }
            return true;
        }


        /// <summary>
        /// 將此 DatabaseMapMgr 另存至檔案(另訂一檔名存檔)。
        /// </summary>
        public bool SaveDocument( string fileName )
        {
            // SaveDocument 會把物件現有之屬性另存到檔案裡頭。
            try
            {
                // A save needs the same license flag as a load; when the flag is off, nothing is
                // written and the result is false.
                if( this.pIsRuntime )
                {
                    if( !this.pLicense.AllowRuntime )
                        return false;
                }
                else
                {
                    if( !this.pLicense.AllowDesigntime )
                        return false;
                }

                XmlDocument Doc = new XmlDocument();
                XmlElement root;
                string absoluteFileName;

                // The template supplies the root element and its other attributes; DefaultMap is
                // overwritten just below.
                Doc.LoadXml( string.Intern( "<SmartDMX DefaultMap='New' FileFormatVersion='2' DLLVersion='1.0.0.90'></SmartDMX>" ) );

                // 取得 SmartDMX 定義之根結點。
                root = (XmlElement)Doc.SelectSingleNode( string.Intern( "SmartDMX" ) );
                XmlAttributeCollection attrs = root.Attributes;
                XmlAttribute attr;
                attr = attrs[ string.Intern( "DefaultMap" ) ];
                // The DefaultMap attribute always exists here because the template defines it.
                attr.Value = this.pDefault;
                // The reference attribute is written even when no file is linked, and LoadDocument
                // reads that back as no reference.
                root.SetAttribute( "reference", this.pReferenceFile );

                // 依次儲存每一個 DatabaseMap 物件
                foreach( DatabaseMap databaseMap in this.pDatabaseMaps )
                {
                    XmlElement childNode;
                    // Each map builds its own element from Doc and is appended in collection
                    // order, so a later load sees the maps in the same order.
                    childNode = databaseMap.SaveXml( Doc );
                    root.AppendChild( childNode );
                }

                // 到指定路徑儲存檔案。
                absoluteFileName = FormAbsoluteFileName( fileName );

                // When path resolution has failed it has returned an empty string, on which
                // Doc.Save throws; that lands in the catch below and yields false.
                Doc.Save( absoluteFileName );



                // Only a completed save clears IsDirty and records the new file name.
                this.pIsDirty = false;
                this.pFileName = fileName;
            }
            catch( System.Exception e )
            {
                PersistenceBroker.PushMessage( e.Message );
                PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "SaveConfigError" ), System.Globalization.CultureInfo.CurrentCulture ) );
                return false;
            }

            return true;
        }


        /// <summary>
        /// 連結 DatabaseMapMgr 檔案設定。
        /// </summary>
        public bool LinkConnectionSettingFile( string fileName )
        {
            if( this.pIsRuntime )
            {
                if( !this.pLicense.AllowRuntime ) return false;
            }
            else
            {
                if( !this.pLicense.AllowDesigntime ) return false;
            }

            // Only the first link takes effect: once a reference is set, later calls return false
            // until UnlinkConnectionSettingFile clears it. The name is stored without any check
            // that the file exists.
            if( this.pReferenceFile == "" )
            {
                this.pReferenceFile = fileName;
                this.pIsDirty = true;
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 將 DatabaseMapMgr 檔案設定取消連結。
        /// </summary>
        public void UnlinkConnectionSettingFile()
        {
            if( this.pIsRuntime )
            {
                if( !this.pLicense.AllowRuntime ) return;
            }
            else
            {
                if( !this.pLicense.AllowDesigntime ) return;
            }

            // With a reference linked, unlinking also drops the default name and every registered
            // map; without one, the call changes nothing.
            if( this.ReferenceFile != "" )
            {
                this.pIsDirty = true;
                // 取消預設連結 Catalog 名稱
                pDefault = "";
                // 取消連結的外部檔案
                pReferenceFile = "";
                // 將所有的 DatabaseMap 列表刪除
                this.pDatabaseMaps.Clear();
            }
        }


        /// <summary>
        /// 新增 DatabaseMap 物件。
        /// </summary>
        public bool AddDatabaseMap( DatabaseMap databaseMap )
        {
            // A null map throws when Name is read and ends in the catch, which returns false.
            try
            {
                if( this.pIsRuntime )
                {
                    if( !this.pLicense.AllowRuntime ) return false;
                }
                else
                {
                    if( !this.pLicense.AllowDesigntime ) return false;
                }

                DatabaseMapCollection databaseMaps = this.pDatabaseMaps;


                string databaseMapName;
                databaseMapName = databaseMap.Name;
                // Map names are unique, so a second map with an existing name is rejected and
                // nothing changes.
                if(databaseMaps.ContainsName( databaseMapName ) == true)
                {
                    return false;
                }

                this.pDatabaseMaps.Add( databaseMap );
                // 如果 DatabaseMap 的數目僅有一個，則設定 Default 為此 DatabaseMap。
                if( this.pDatabaseMaps.Count == 1 )
                {
                    // The first map added to an empty collection becomes the default; later
                    // additions leave Default alone.
                    this.pDefault = databaseMap.Name;
                }
                pIsDirty = true;
                return true;

            }
            catch( System.Exception e )
            {
                PersistenceBroker.PushMessage( e.Message );
                PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "AddCatalogError" ), System.Globalization.CultureInfo.CurrentCulture ) );
                return false;
            }
        }


        /// <summary>
        /// 更新原有某一 DatabaseMap 物件內容。
        /// </summary>
        public bool UpdateDatabaseMap( DatabaseMap databaseMap )
        {
            try
            {
                if( this.pIsRuntime )
                {
                    if( !this.pLicense.AllowRuntime ) return false;
                }
                else
                {
                    if( !this.pLicense.AllowDesigntime ) return false;
                }

                // Maps are matched by name, and an unknown name returns false.
                if( !this.pDatabaseMaps.ContainsName( databaseMap.Name ) ) return false;
                DatabaseMap storedMap = this.pDatabaseMaps[ databaseMap.Name ];

                // The stored instance takes on the contents of the argument; the argument itself
                // is not added to the collection.
                storedMap.UpdateDatabaseMap( databaseMap );
                this.pIsDirty = true;
                return true;
            }
            catch( System.Exception e )
            {
                PersistenceBroker.PushMessage( e.Message );
                PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "UpdateError" ), System.Globalization.CultureInfo.CurrentCulture ) );
                return false;
            }
        }

        /// <summary>
        /// 刪除 指定名稱 DatabaseMap 物件內容
        /// </summary>
        public bool DeleteDatabaseMap( string name )
        {
            try
            {
                if( this.pIsRuntime )
                {
                    if( !this.pLicense.AllowRuntime ) return false;
                }
                else
                {
                    if( !this.pLicense.AllowDesigntime ) return false;
                }

                // The index found here is reused after the removal to pick a neighbouring map as
                // the new default.
                int index = this.pDatabaseMaps.IndexOfName( name );

                this.pDatabaseMaps.RemoveAt( index );

                if( this.pDatabaseMaps.Count > 0 )
                {
                    if( pDefault == name )
                    {
                        // After removal, index points at the map that followed the deleted one, so
                        // taking index - 1 gives the map just before the deleted position, or the
                        // first map when the deleted one was first. With maps A, B, C: deleting
                        // default B picks A, deleting default C picks B, and deleting default A
                        // picks B.
                        if( index >= this.pDatabaseMaps.Count )
                        {
                            index = this.pDatabaseMaps.Count;
                        }
                        this.pDefault = this.pDatabaseMaps[ index > 0 ? index - 1 : 0 ].Name;
                    }
                }
                else
                {
                    // Removing the last map leaves no default.
                    this.pDefault = "";
                }

                this.pIsDirty = true;

                return true;
            }
            catch( System.Exception e )
            {
                PersistenceBroker.PushMessage( e.Message );
                PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "DeleteError" ), System.Globalization.CultureInfo.CurrentCulture ) );
                return false;
            }

        }


        /// <summary>
        /// 準備相對路徑上的檔名。
        /// </summary>
        private static string FormAbsoluteFileName( string fileName )
        {
            string returnVal = "";

            // 如果為空，則直接返回
            if( fileName == "" )
            {
                // An empty name comes back empty, and the caller's XML load or save then throws
                // into its own catch.
                return "";
            }

            returnVal = fileName;

            try
            {
                string basePath;
                string directoryName;
                // The base directory normally ends with a separator, so GetDirectoryName returns
                // that directory without the separator; for C:\App\bin\ it gives C:\App\bin.
                basePath = Path.GetDirectoryName( System.AppDomain.CurrentDomain.BaseDirectory );

                // 如果路徑部份不存在 (僅含檔名)
                if( Path.GetDirectoryName( returnVal ) == "" )
                {
                    // In that example, a bare name such as maps.dmx becomes C:\App\bin\maps.dmx.
                    // Names with any directory part are kept as they are, and GetFullPath resolves
                    // relative ones against the current directory.
                    returnVal = basePath + string.Intern( "\\" ) + returnVal;
                }
                // 切換成絕對路徑
                returnVal = Path.GetFullPath( returnVal );

                directoryName = Path.GetDirectoryName( returnVal );
                bool doesExist = Directory.Exists( directoryName );
                if( !doesExist )
                {
                    // The parent directory is created when it is missing, on load as well as on
                    // save.
                    Directory.CreateDirectory( directoryName );
                }
                return returnVal;
            }
            catch( System.Exception e )
            {
                // Any path error, including a null name, is reported and turned into an empty
                // result instead of being thrown.
                PersistenceBroker.PushMessage( e.Message );
                PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( string.Intern( "PathNameError" ), System.Globalization.CultureInfo.CurrentCulture ) );
                return "";
            }
        }


        #endregion

        #region IDisposable Members

        private void Dispose( bool isDisposing )
        {
            // The flag makes repeated calls do nothing; the first call releases the license for
            // this type and clears the field.
            if( !this.pIsDisposed )
            {
                if( this.pLicense != null )
                {
                    this.pLicense.Dispose( this.GetType() );
                    this.pLicense = null;
                }

                this.pIsDisposed = true;
            }
        }



        // Use C# destructor syntax for finalization code.
        ~DatabaseMapMgr()
        {
            // Simply call Dispose(false).
            this.Dispose( false );
        }




        /// <summary>
        /// Releases the license right away instead of waiting for finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );

            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize( this );
        }

        #endregion
    }
}
