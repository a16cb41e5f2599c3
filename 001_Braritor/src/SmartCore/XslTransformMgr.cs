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
            XmlTextReader xmlReader = null;
            XmlTextReader xsdReader = null;
            XmlValidatingReader validatingReader = null;

            if (input==null || schema==null) {return false;}
            
            XmlSchemaCollection schemaCache = new XmlSchemaCollection();
            XmlUrlResolver resolver = new XmlUrlResolver();
            resolver.Credentials = System.Net.CredentialCache.DefaultCredentials;
			
            try
            { 
                // Use the Xml Text Reader to read the source file
                xmlReader = new XmlTextReader(new StringReader(input));
                // Create the Xml Validating reader
                validatingReader = new XmlValidatingReader(xmlReader);
                // Mono validates against the cached schemas only when the reader has a resolver.
                validatingReader.XmlResolver = resolver;
                // Create the XmlTextReader for the xsd file
                xsdReader = new XmlTextReader(new StringReader(schema));
                // cache the schema
                schemaCache.Add(null, xsdReader, resolver);
                // set the validation type
                validatingReader.ValidationType = ValidationType.Schema;
                // add in the cached schema
                validatingReader.Schemas.Add(schemaCache);
                // read all nodes, while validating
                while (validatingReader.Read())
                    continue;
                // All done
                return true;
            }
            catch
            {
                if (validatingReader != null)
                    validatingReader.Close();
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
                if (input==null || styleSheet==null) {return "";}

                if (schema!=null && !ValidateXml(input, schema)) { return ""; }

                XslTransform  transform  = new XslTransform();

                // The resolver sends no credentials, and the stylesheet gets no evidence: its scripts do not run.
                XmlResolver   resolver   = new XmlUrlResolver();

				transform.Load(new XmlTextReader(new StringReader(styleSheet)), resolver, null);
                XmlTextReader inReader = new XmlTextReader(new StringReader(input));
                inReader.XmlResolver = null;
                StringWriter  writer = new StringWriter();
                transform.Transform(new XPathDocument(inReader), styleSheetArguments, writer, resolver);
                writer.Flush();
                writer.Close();
				return writer.ToString();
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
