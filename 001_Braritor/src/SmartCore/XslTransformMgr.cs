using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Net;

namespace Braritor.SmartCore
{
    /// <summary>
    /// XslTransformMgr 的摘要说明。
    /// </summary>
    public class XslTransformMgr : MarshalByRefObject
    {
        // Validation
        public static bool ValidateXml(string input, string schema)
        {
            XmlTextReader xml_reader = null;
            XmlTextReader xsd_reader = null;
            XmlValidatingReader validator_reader = null;

            if (input==null || schema==null) {return false;}
            
            XmlSchemaCollection schemaCache = new XmlSchemaCollection();
            XmlUrlResolver resolver = new XmlUrlResolver();
            resolver.Credentials = System.Net.CredentialCache.DefaultCredentials;
			
            try
            { 
                // Use the Xml Text Reader to read the source file
                xml_reader = new XmlTextReader(new StringReader(input));
                // Create the Xml Validating reader
                validator_reader = new XmlValidatingReader(xml_reader);
                // Mono validates against the cached schemas only when the reader has a resolver.
                validator_reader.XmlResolver = resolver;
                // Create the XmlTextReader for the xsd file
                xsd_reader = new XmlTextReader(new StringReader(schema));
                // cache the schema
                schemaCache.Add(null, xsd_reader, resolver);
                // set the validation type
                validator_reader.ValidationType = ValidationType.Schema;
                // add in the cached schema
                validator_reader.Schemas.Add(schemaCache);
                // read all nodes, while validating
                while (validator_reader.Read())
                    continue;
                // All done
                return true;
            }
            catch
            {
                if (validator_reader != null)
                    validator_reader.Close();
                return false;
            }
        }
        public static string Transform(string input, string styleSheet)
        {
            return Transform(input, styleSheet, null, null);
        }
        public static string Transform(string input, string styleSheet, string schema) {
            return Transform(input, styleSheet, null, schema);
        }
        public static string Transform(string input, string styleSheet, XsltArgumentList styleSheetArguments)
        {
            return Transform(input, styleSheet, styleSheetArguments, null);
        }

        public static string Transform(string input, string styleSheet, XsltArgumentList styleSheetArguments, string schema)
        {
            try
            {
                string     output = "";

                if (input==null || styleSheet==null) {return "";}

                if (schema!=null && !ValidateXml(input, schema)) { return ""; }

                XslTransform  xsDoc  = new XslTransform();

                Type type = xsDoc.GetType();

                // The resolver sends no credentials, and the stylesheet gets no evidence: its scripts do not run.
                XmlResolver   xs      = new XmlUrlResolver();

                StringReader rs = new StringReader(styleSheet);

				xsDoc.Load(new XmlTextReader(rs), xs, null);
                StringReader sri = new StringReader(input);
                XmlTextReader inReader = new XmlTextReader(sri);
                inReader.XmlResolver = null;
                StringWriter  wi = new StringWriter();
                xsDoc.Transform(new XPathDocument(inReader), styleSheetArguments, wi, xs);
                wi.Flush();
                wi.Close();
                output = wi.ToString();
				return output;
            }
            catch
            { 
                return "";
            }
        }

        public XslTransformMgr()
        {
        }
    }
}
