/*
 * Turns a template of literal text and marked blocks into program source in one of three
 * CompilerKind languages, hands that source to a remote loader and returns the text the resulting
 * translator produces. LoadTemplateText splits the template into three ordered collections:
 * directives, declarations and template body. TranslateDocument then calls BuildDocumentSource,
 * which applies the directives to the shared DocumentProxy, emits a class skeleton and visits the
 * body blocks, whose Render methods append to one StringBuilder. The finished document goes to
 * DTTRemoteLoader, whose translator receives the options' domain and input entries before
 * TranslateText runs. Each instance keeps its collections, buffer and document between calls, so
 * one instance serves one translation at a time.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Braritor.SmartCore;
using Braritor.Licensing.Client;

namespace Braritor.HyperDTT
{
	/// <summary>
	/// A SourceSegment of kind Document that both parses a template and generates source from it.
	/// ProcessDirective and each Render method take a SourceSegment and cast it, returning without
	/// output when the segment is of another type, so passing the wrong kind of segment is a silent
	/// no-op. Loading must come before BuildDocumentSource, because the three collections filled by
	/// LoadTemplateText are its only input besides the options.
	/// </summary>
	internal class TemplateTranslator : SourceSegment
	{
        /// <summary>
        /// Statement blocks other than file includes, in source order, applied before any source is
        /// emitted.
        /// </summary>
        private NodeCollection m_directiveBlocks;
        /// <summary>
        /// Declaration blocks, whose text is emitted between the class header and the section that
        /// holds the template body.
        /// </summary>
        private NodeCollection m_declarationBlocks;
        /// <summary>
        /// Content, expression, script and file-include blocks in the order they appear, visited by
        /// BuildDocumentSource to produce the body.
        /// </summary>
        private NodeCollection m_templateBlocks;
        /// <summary>
        /// Set by each Translate call and read by RenderInclude for the work path; it is null until
        /// the first translation.
        /// </summary>
        private TranslatorOptions m_options;
        /// <summary>
        /// Reused across translations: Imports and References are cleared on each build, but
        /// Language, Kind, FileName, Name and TypeName carry over unless a directive or
        /// LoadTemplateFile sets them again.
        /// </summary>
        private DocumentProxy m_document;
        /// <summary>
        /// Hosts the remote loader; TranslateDocument unloads it before and after each run, so
        /// every translation starts with a freshly loaded DTTRemoteLoader.
        /// </summary>
        private SmartLoader m_app;
        /// <summary>
        /// Holds the generated source while BuildDocumentSource runs; it is emptied at the start of
        /// that method and copied into m_document.SourceText at its end.
        /// </summary>
        private StringBuilder m_buffer;
        /// <summary>
        /// One pattern shared by every Render method and by the declaration loop. Singleline lets
        /// '.' cross line breaks, and Compiled trades slower construction for faster repeated
        /// matching.
        /// </summary>
        private Regex m_regex;

		/// <summary>
		/// Creates an empty translator; the template is supplied later through TranslateFile or
		/// TranslateText.
		/// </summary>
		internal TemplateTranslator():this("")
		{
		}

		/// <summary>
		/// Passes the text to the base segment, marks this node as a Document and creates the
		/// per-instance state that later translations reuse.
		/// </summary>
		internal TemplateTranslator(string text)
		:base(text)
		{
			m_directiveBlocks = new NodeCollection();
			m_declarationBlocks = new NodeCollection();
			m_templateBlocks = new NodeCollection();

			_type = NodeKind.Document;

            m_options = null;
            m_document = new DocumentProxy();
            m_app = new SmartLoader();

            m_buffer = new StringBuilder();

            m_regex = new Regex(string.Intern(TextDecoder.Decode("", 281144282)), RegexOptions.Singleline | RegexOptions.Compiled);
        }

        /// <summary>
        /// Exposes the same DocumentProxy that the directives fill, so callers can read its
        /// settings and SourceText after a translation.
        /// </summary>
        internal DocumentProxy Document
        {
            get { return m_document; }
        }

        /// <summary>
        /// Returns an empty string when either argument is null, when the file cannot be read or
        /// parsed, or when translation yields nothing, so an empty result does not tell these cases
        /// apart.
        /// </summary>
        internal string TranslateFile(TranslatorOptions options, string name)
        {
            if (options == null || name == null) return "";
            m_options = options;
            if (!LoadTemplateFile(name)) return "";
            return TranslateDocument(options);
        }

        /// <summary>
        /// Follows the same flow as TranslateFile but reads the template from memory.
        /// m_document.Name and TypeName are not set here, so they keep whatever an earlier load or
        /// directive left.
        /// </summary>
        internal string TranslateText(TranslatorOptions options, string templateText)
        {
            if (options == null || templateText == null) return "";
            m_options = options;
            if (!LoadTemplateText(templateText)) return "";
            return TranslateDocument(options);
        }

        /// <summary>
        /// Appends literal template text to m_buffer as generated code. The text first goes through
        /// language-specific Replace calls, then each regex match adds a fixed prefix and either
        /// wraps the substitution result in language-specific strings or, in the second branch,
        /// emits it at most once per position. For a language other than the three handled here, no
        /// replacements or wrappers apply and only the prefixes are written.
        /// </summary>
        internal void RenderContent(SourceSegment section)
        {
            ContentSegment block = section as ContentSegment;
            if (block == null) return;
            // pos tracks the end of the text last emitted by the second branch; -1 means nothing
            // has been emitted yet, since no group index is negative.
            int pos = -1;
            string text = "";
            string content = block.Text;
            // The replacements run before matching, so the regex sees the adjusted text; C# and J#
            // apply two replacements and VB applies one.
            switch (m_document.Language)
            {
                case CompilerKind.CSharp:
                    content = content.Replace(string.Intern(TextDecoder.Decode("", 1198325412)), string.Intern(TextDecoder.Decode("", 703654660)));
                    content = content.Replace(string.Intern(TextDecoder.Decode("", 269299936)), string.Intern(TextDecoder.Decode("", 1354108234)));
                    break;
                case CompilerKind.VB:
                    content = content.Replace(string.Intern(TextDecoder.Decode("", 1124652926)), string.Intern(TextDecoder.Decode("", 290512222)));
                    break;
                case CompilerKind.JSharp:
                    content = content.Replace(string.Intern(TextDecoder.Decode("", 558694837)), string.Intern(TextDecoder.Decode("", 379130386)));
                    content = content.Replace(string.Intern(TextDecoder.Decode("", 1342557259)), string.Intern(TextDecoder.Decode("", 94311226)));
                    break;
            }
            Match next = m_regex.Match(content);
            while (next.Success)
            {
                Group group = next.Groups[string.Intern(TextDecoder.Decode("", 102674004))];
                // When this named group took no part in the match, the substitution result is
                // emitted; an empty result adds only the prefix.
                if (!group.Success)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1345004635)));
                    text = next.Result(string.Intern(TextDecoder.Decode("", 2071973697)));
                    if (text != "")
                    {
                        switch (m_document.Language)
                        {
                            case CompilerKind.CSharp:
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 1607786994)));
                                m_buffer.Append(text);
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 359869976)));
                                break;
                            case CompilerKind.VB:
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 1778206521)));
                                m_buffer.Append(text);
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 1409806639)));
                                break;
                            case CompilerKind.JSharp:
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 336582544)));
                                m_buffer.Append(text);
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 554492709)));
                                break;
                        }
                    }
                }
                else if (next.Groups[string.Intern(TextDecoder.Decode("", 1606811193))].Index != pos)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1874286527)));
                    text = next.Result(string.Intern(TextDecoder.Decode("", 2138698919)));
                    // Example: if the group starts at index 10 and the substitution yields 5
                    // characters, pos becomes 15, and a later match whose group starts at 15 is
                    // skipped.
                    pos = next.Groups[string.Intern(TextDecoder.Decode("", 280841806))].Index + text.Length;
                    switch (m_document.Language)
                    {
                        case CompilerKind.CSharp:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1344745904)));
                            m_buffer.Append(text);
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1416185734)));
                            break;
                        case CompilerKind.JSharp:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 559023260)));
                            m_buffer.Append(text);
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 962045634)));
                            break;
                        case CompilerKind.VB:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1888624401)));
                            m_buffer.Append(text);
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1171006467)));
                            break;
                    }
                }
                next = next.NextMatch();
            }
        }

        /// <summary>
        /// Uses the same match loop as RenderContent, but over a declaration's text with no
        /// language replacements or wrappers. Substitution results are appended as they are, with
        /// fixed strings before them and, in the second branch, after them.
        /// </summary>
        internal void RenderDeclaration(SourceSegment section)
        { 
            DeclarationSegment block = section as DeclarationSegment;
            if (block == null) return;
            int pos = -1;
            string text = "";
            Match next = m_regex.Match(block.Text);
            while (next.Success)
            {
                if (!next.Groups[string.Intern(TextDecoder.Decode("", 1603709807))].Success)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 236501871)));
                    text = next.Result(string.Intern(TextDecoder.Decode("", 1640386157)));
                    if (text != "") m_buffer.Append(text);
                }
                else if (next.Groups[string.Intern(TextDecoder.Decode("", 764036546))].Index != pos)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 341832474)));
                    text = next.Result(string.Intern(TextDecoder.Decode("", 866149114)));
                    // pos works as in RenderContent and keeps the same position from being emitted
                    // twice.
                    pos = next.Groups[string.Intern(TextDecoder.Decode("", 1569796078))].Index + text.Length;
                    m_buffer.Append(text);
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1648071121)));
                }
                next = next.NextMatch();
            }
        } 

        /// <summary>
        /// Appends one prefix, then the expression text between language-specific strings, with no
        /// regex processing; for an unhandled language only the prefix is written.
        /// </summary>
        internal void RenderExpression(SourceSegment section)
        {
            ExpressionNode block = section as ExpressionNode;
            if (block == null) return;
            m_buffer.Append(string.Intern(TextDecoder.Decode("", 300945417)));
            switch (m_document.Language)
            {
                case CompilerKind.CSharp:
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1566464831)));
                    m_buffer.Append(block.Text);
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1097963053)));
                    break;
                case CompilerKind.VB:
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 34243700)));
                    m_buffer.Append(block.Text);
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1874418032)));
                    break;
                case CompilerKind.JSharp:
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1220952229)));
                    m_buffer.Append(block.Text);
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 321449110)));
                    break;
            }
        }

        /// <summary>
        /// Translates the named file with the block's own document translator, then treats the
        /// output like literal content: language replacements first, then the same match loop as
        /// RenderContent.
        /// </summary>
        internal void RenderInclude(SourceSegment section)
        {
            FileDirective block = section as FileDirective;
            if (block == null) return; 
            // The file name is resolved against the work path, so m_options must already be set;
            // TranslateDocument sets it before the build starts.
            string name = TextTranslatorMgr.GetFullName(m_options.WorkPath, block.FileName);
            int pos = -1;
            string text = "";
            // This runs a full translation of the included file with the same options; a file that
            // cannot be loaded yields an empty string here.
            string buffer = block.Document.TranslateFile(m_options, name);
            switch (m_document.Language)
            {
                case CompilerKind.CSharp:
                    buffer = buffer.Replace(string.Intern(TextDecoder.Decode("", 1469143124)), string.Intern(TextDecoder.Decode("", 240553280)));
                    buffer = buffer.Replace(string.Intern(TextDecoder.Decode("", 645770093)), string.Intern(TextDecoder.Decode("", 1908325177)));
                    break;
                case CompilerKind.VB:
                    buffer = buffer.Replace(string.Intern(TextDecoder.Decode("", 242271318)), string.Intern(TextDecoder.Decode("", 1503650944)));
                    break;
                case CompilerKind.JSharp:
                    buffer = buffer.Replace(string.Intern(TextDecoder.Decode("", 824615646)), string.Intern(TextDecoder.Decode("", 740662079)));
                    buffer = buffer.Replace(string.Intern(TextDecoder.Decode("", 304490449)), string.Intern(TextDecoder.Decode("", 1837753502)));
                    break;
            }

            // From here the loop matches RenderContent step for step, with pos tracking the end of
            // the last emitted text within the included output.
            Match match = m_regex.Match(buffer);
            while (match.Success)
            {
                if (!match.Groups[string.Intern(TextDecoder.Decode("", 2076302548))].Success)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1142102113)));
                    text = match.Result(string.Intern(TextDecoder.Decode("", 1011059046)));
                    if (text != "")
                    {
                        switch (m_document.Language)
                        {
                            case CompilerKind.CSharp:
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 851809461)));
                                m_buffer.Append(text);
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 1093503854)));
                                break;
                            case CompilerKind.VB:
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 877729950)));
                                m_buffer.Append(text);
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 1440999085)));
                                break;
                            case CompilerKind.JSharp:
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 1346417629)));
                                m_buffer.Append(text);
                                m_buffer.Append(string.Intern(TextDecoder.Decode("", 820709520)));
                                break;
                        }
                    }
                }
                else if (match.Groups[string.Intern(TextDecoder.Decode("", 1382700697))].Index != pos)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1487694299)));
                    text = match.Result(string.Intern(TextDecoder.Decode("", 1973744210)));
                    pos = match.Groups[string.Intern(TextDecoder.Decode("", 1835471826))].Index + text.Length;
                    switch (m_document.Language)
                    {
                        case CompilerKind.CSharp:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1630186078)));
                            m_buffer.Append(text);
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1322641763)));
                            break;
                        case CompilerKind.VB:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 265229735)));
                            m_buffer.Append(text);
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 795526280)));
                            break;
                        case CompilerKind.JSharp:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1869933092)));
                            m_buffer.Append(text);
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 179892874)));
                            break;
                    }
                }
                match = match.NextMatch();
            }
        }

        /// <summary>
        /// Emits scriptlet code through the same match loop as RenderDeclaration, with no language
        /// replacements and raw substitution results, so the scriptlet text reaches the generated
        /// source without language-specific wrapping.
        /// </summary>
        internal void RenderScript(SourceSegment section)
        {
            ScriptNode block = section as ScriptNode;
            if (block == null) return;
            int pos = -1;
            string text = "";
            Match match = m_regex.Match(block.Text);
            while (match.Success)
            {
                if (!match.Groups[string.Intern(TextDecoder.Decode("", 919153110))].Success)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1139713653)));
                    text = match.Result(string.Intern(TextDecoder.Decode("", 2095334473)));
                    if (text != "") m_buffer.Append(text);
                }
                else if (match.Groups[string.Intern(TextDecoder.Decode("", 1428650980))].Index != pos)
                {
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1615622874)));
                    text = match.Result(string.Intern(TextDecoder.Decode("", 346515951)));
                    pos = match.Groups[string.Intern(TextDecoder.Decode("", 303943406))].Index + text.Length;
                    m_buffer.Append(text);
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 1319864534)));
                }
                match = match.NextMatch();
            }
        }

        /// <summary>
        /// Sets one document property from a directive's name and value: the file name, the type
        /// name, the language, the kind, or the lists of imports and references. The keyword
        /// comparison is case-sensitive, while language and kind values are lower-cased first so
        /// their match ignores case. An unrecognized language or kind value leaves the property
        /// unchanged.
        /// </summary>
        internal void ProcessDirective(SourceSegment section)
        {
            AttributeNode block = section as AttributeNode;
            if (block == null) return;
            string value = "";
            string[] names = null;
            // Any exception here, such as a null AttributeValue reaching ToLower or Split, is
            // discarded and leaves the settings made so far in place.
            try
            {
                string keyWord = block.AttributeName;
                // A directive without a name is ignored.
                if (keyWord == null) return;
                if (keyWord == string.Intern(TextDecoder.Decode("", 352841775)))
                {
                    m_document.FileName = block.AttributeValue;
                }
                else if (keyWord == string.Intern(TextDecoder.Decode("", 405274908)))
                {
                    m_document.TypeName = block.AttributeValue;
                }
                else if (keyWord == string.Intern(TextDecoder.Decode("", 1082088483)))
                {
                    value = block.AttributeValue.ToLower();
                    if (value == string.Intern(TextDecoder.Decode("", 944778120)))
                        m_document.Language = CompilerKind.CSharp;
                    else if (value == string.Intern(TextDecoder.Decode("", 1985735179)))
                        m_document.Language = CompilerKind.JSharp;
                    else if (value == string.Intern(TextDecoder.Decode("", 981238458)))
                        m_document.Language = CompilerKind.VB;
                }
                else if (keyWord == string.Intern(TextDecoder.Decode("", 206039368)))
                {
                    value = block.AttributeValue.ToLower();
                    if (value == string.Intern(TextDecoder.Decode("", 1041927180)))
                        m_document.Kind = DocumentKind.Script;
                    else if (value == string.Intern(TextDecoder.Decode("", 1900461147)))
                        m_document.Kind = DocumentKind.Source;
                    else if (value == string.Intern(TextDecoder.Decode("", 619383029)))
                        m_document.Kind = DocumentKind.Assembly;
                }
                else if (keyWord == string.Intern(TextDecoder.Decode("", 1059867990)))
                {
                    // Values are separated by ';' and empty pieces are skipped, so "a;;b;" adds
                    // two entries; whitespace around a name is kept as written.
                    names = block.AttributeValue.Split(new char[]{';'});
                    foreach (string name in names)
                    {
                        if (name.Equals("")) continue;
                        m_document.Imports.Add(name);
                    }
                }
                else if (keyWord == string.Intern(TextDecoder.Decode("", 53114304)))
                {
                    names = block.AttributeValue.Split(new char[]{';'});
                    foreach (string name in names)
                    {
                        if (name.Equals("")) continue;
                        m_document.References.Add(name);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds the source, optionally saves it, then loads a fresh DTTRemoteLoader, gives it the
        /// document and runs the translator it creates. Returns an empty string when no loader or
        /// no translator is obtained.
        /// </summary>
        private string TranslateDocument(TranslatorOptions options)
        {
            if (options == null) return "";
            m_options = options;
            BuildDocumentSource(options);
            // Only generated source (Kind None) is saved, and only when SaveSource is on; a
            // Source-kind document already comes from a file.
            if (m_document.Kind == DocumentKind.None && options != null && options.SaveSource)
            {
                string fileName = "";
                switch (m_document.Language)
                {
                    case CompilerKind.CSharp:
                        fileName = m_document.Name + string.Intern(TextDecoder.Decode("", 1750729230));
                        break;
                    case CompilerKind.JSharp:
                        fileName = m_document.Name + string.Intern(TextDecoder.Decode("", 1312823849));
                        break;
                    case CompilerKind.VB:
                        fileName = m_document.Name + string.Intern(TextDecoder.Decode("", 1194251287));
                        break;
                }
                // The name is resolved with an empty base path and its directory is created before
                // writing; write errors are discarded, so saving never stops the translation.
                string path = TextTranslatorMgr.GetFullName("", fileName);
                TextTranslatorMgr.CreateDirectory(path);
                try
                {
                    StreamWriter writer = new StreamWriter(path);
                    writer.Write(m_document.SourceText);
                    writer.Flush();
                    writer.Close();
                }
                catch
                {
                }
            }
            string result = "";
            // Unloading first releases any loader left by an earlier call before the new one is
            // loaded.
            m_app.Unload();
            m_app.Load(typeof(DTTRemoteLoader));
            DTTRemoteLoader loader = m_app.RemoteLoader as DTTRemoteLoader;
            if (loader != null)
            {
                // The document, carrying its SourceText, imports and references, is given to the
                // loader before CreateTranslator is called.
                loader.InitAssembly(m_document);
                TextTranslatorBase translator = loader.CreateTranslator();
                if (translator != null)
                {
                    // Each entry is set in its own try block, so an entry the translator rejects
                    // is skipped and the remaining entries are still applied.
                    foreach (DictionaryEntry entry in options.Domain)
                    {
                        try
                        {
                            translator.SetDomain(entry.Key, entry.Value);
                        }
                        catch
                        {
                        }
                    }
                    foreach (DictionaryEntry entry in options.Input)
                    {
                        try
                        {
                            translator.SetInput(entry.Key, entry.Value);
                        }
                        catch
                        {
                        }
                    }
                    result = translator.TranslateText();
                }
            }
            // The loader is unloaded again once the result is taken, so the loaded code does not
            // outlive the call.
            m_app.Unload();
            return result;
        }

        /// <summary>
        /// Fills m_document.SourceText. For Kind None it emits imports, a class header named after
        /// the document, the declarations, the template body and closing code. For Kind Source it
        /// copies the text of m_document.FileName. For Script or Assembly the buffer stays empty,
        /// so SourceText becomes an empty string.
        /// </summary>
        private void BuildDocumentSource(TranslatorOptions options)
        {
            m_document.SourceText = "";
            m_buffer.Remove(0, m_buffer.Length);
            m_document.Imports.Clear();
            m_document.References.Clear();
            // The defaults are added after the clear and before the directives run, so import
            // directives extend them rather than replace them.
            m_document.Imports.Add(string.Intern(TextDecoder.Decode("", 517489481)));
            m_document.Imports.Add(string.Intern(TextDecoder.Decode("", 1928475308)));
            m_document.Imports.Add(string.Intern(TextDecoder.Decode("", 1347504211)));

            // Directives run before any output because every later step branches on
            // m_document.Language and Kind.
            foreach (SourceSegment block in m_directiveBlocks)
            {
                block.ApplyDirective(this);
            }

            string workPath = options.WorkPath;
            // FileName is resolved after the directives run, so a relative name set by a directive
            // is resolved against the work path.
            m_document.FileName = TextTranslatorMgr.GetFullName(workPath, m_document.FileName);
            m_document.References.Add(string.Intern(TextDecoder.Decode("", 652315591)));
            m_document.References.Add(string.Intern(TextDecoder.Decode("", 213099075)));
            m_document.References.Add(string.Intern(TextDecoder.Decode("", 1935126774)));
            // J# documents receive one extra reference.
            if (Document.Language == CompilerKind.JSharp)
                m_document.References.Add(string.Intern(TextDecoder.Decode("", 1053810078)));

            if (m_document.Kind == DocumentKind.None)
            {
                if (m_document.Language == CompilerKind.JSharp)
                    m_buffer.Append(string.Intern(TextDecoder.Decode("", 906977888)));

                // Each import becomes one line in the language's syntax: the defaults first, then
                // directive imports in their order.
                foreach (string name in m_document.Imports)
                {
                    switch (m_document.Language)
                    {
                        case CompilerKind.CSharp:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1459201368)) + name + string.Intern(TextDecoder.Decode("", 61782988)));
                            break;
                        case CompilerKind.VB:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1339740850)) + name + string.Intern(TextDecoder.Decode("", 1679519675)));
                            break;
                        case CompilerKind.JSharp:
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 2045883922)) + name + string.Intern(TextDecoder.Decode("", 1175324572)));
                            break;
                    }
                }

                switch (m_document.Language)
                {
                    case CompilerKind.CSharp:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 2036647237)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 525091391)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1951312518)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 2004406552)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 632964624)));
                        // The class name in the header is m_document.Name, which is the file name
                        // without extension when the template was loaded from a file.
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1778595134)) + m_document.Name + string.Intern(TextDecoder.Decode("", 2064961491)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 857753848)));
                        break;
                    case CompilerKind.VB:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 18676106)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1210347966)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1984548274)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1391559063)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 624283247)) + m_document.Name + string.Intern(TextDecoder.Decode("", 1882067919)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1111881397)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1649551370)));
                        break;
                    case CompilerKind.JSharp:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1668372950)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 80155272)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 726796762)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1228151716)) + m_document.Name + string.Intern(TextDecoder.Decode("", 1838678159)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 140476583)));
                        break;
                }

                // Declarations go through the same match loop as RenderDeclaration, written out
                // inline here, so they land in the class before the body section opened next.
                foreach (SourceSegment section in m_declarationBlocks)
                {
                    int pos = -1;
                    string text = "";
                    Match match = m_regex.Match(section.Text);
                    while (match.Success)
                    {
                        if (!match.Groups[string.Intern(TextDecoder.Decode("", 139742700))].Success)
                        {
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1548282360)));
                            text = match.Result(string.Intern(TextDecoder.Decode("", 892792593)));
                            if (text != "") m_buffer.Append(text);
                        }
                        else if (match.Groups[string.Intern(TextDecoder.Decode("", 1124449336))].Index != pos)
                        {
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 892975382)));
                            text = match.Result(string.Intern(TextDecoder.Decode("", 1791934546)));
                            pos = match.Groups[string.Intern(TextDecoder.Decode("", 1114096015))].Index + text.Length;
                            m_buffer.Append(text);
                            m_buffer.Append(string.Intern(TextDecoder.Decode("", 1288942148)));
                        }
                        match = match.NextMatch();
                    }
                }

                switch (m_document.Language)
                {
                    case CompilerKind.CSharp:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1507151615)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1460730422)));
                        break;
                    case CompilerKind.VB:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 898725541)));
                        break;
                    case CompilerKind.JSharp:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1918409489)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 730219439)));
                        break;
                }

                // Accept receives this translator; the Render methods above are the ones here that
                // append a template block's output to m_buffer, in source order.
                foreach (SourceSegment block in m_templateBlocks)
                {
                    block.Accept(this);
                }

                switch (m_document.Language)
                {
                    case CompilerKind.CSharp:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1722502160)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 2006534443)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 892485393)));
                        break;
                    case CompilerKind.VB:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 2074912027)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1157134993)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1078757291)));
                        break;
                    case CompilerKind.JSharp:
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 797090508)));
                        m_buffer.Append(string.Intern(TextDecoder.Decode("", 1470601855)));
                        break;
                }
            }
            else if (m_document.Kind == DocumentKind.Source)
            {
                // For a Source document, the file's whole text becomes the source; if opening or
                // reading fails, nothing is appended and SourceText ends up empty.
                StreamReader reader = null;
                try
                {
                    reader = new StreamReader(m_document.FileName);
                    m_buffer.Append(reader.ReadToEnd());
                    reader.Close();
                }
                catch
                {
                    if (reader != null) reader.Close();
                }
            }

            m_document.SourceText = m_buffer.ToString();
        }
        /// <summary>
        /// Reads the whole file as bytes, decodes them with Encoding.Default, sets the document
        /// name from the file name and sets the type name to a fixed prefix plus that name. A
        /// missing or unreadable file gives null, which LoadTemplateText reports as false.
        /// </summary>
        private bool LoadTemplateFile(string fileName)
        {
            string src = null;
            BinaryReader reader = null;
            try
            {
                if (File.Exists(fileName))
                {
                    m_document.Name = Path.GetFileNameWithoutExtension(fileName);
                    m_document.TypeName = string.Intern(TextDecoder.Decode("", 880049435)) + m_document.Name;
                    FileInfo file = new FileInfo(fileName);
                    reader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read));
                    byte[] bytes = reader.ReadBytes((int)file.Length);
                    src = System.Text.Encoding.Default.GetString(bytes);
                    reader.Close();
                }
            }
            catch
            {
                if (reader != null) reader.Close();
                src = null; 
            }
            return LoadTemplateText(src);
        }

        /// <summary>
        /// Splits the template into blocks by scanning for opening and closing markers. Literal
        /// text between blocks becomes Content nodes, and the character two positions after an
        /// opening marker selects Declaration, Expression, Statement or, for any other character,
        /// Script. Returns false for null input or an unterminated block; in the unterminated case
        /// the collections keep the blocks added before the break.
        /// </summary>
        private bool LoadTemplateText(string src)
        {
            bool unterminated;
            int strLength, statementStart, tagStart;
            string source = "";
            SourceSegment currentBlock = null;
            SourceSegment lastBlock = null;
            // kind is Content between blocks and holds a block kind only while a block body is
            // being read.
            NodeKind kind = NodeKind.Content;

            if (src == null)
            {
                return false;
            }
            unterminated = false;

            // Initialize for the loop.
            m_directiveBlocks.ClearNodes();
            m_declarationBlocks.ClearNodes();
            m_templateBlocks.ClearNodes();

            statementStart = 0;
            strLength = src.Length;
            // statementStart may equal the length; IndexOf then finds nothing and the loop ends.
            while (statementStart <= strLength)
            {
                tagStart = src.IndexOf(string.Intern(TextDecoder.Decode("", 1633537228)), statementStart);
                if (tagStart == -1) break;

                // Save the literal text that appears before this section.
                if (statementStart < tagStart)
                {
                    source = src.Substring(statementStart, tagStart - statementStart);
                    // Literal text after a non-expression block loses its leading line breaks, so
                    // a directive or scriptlet on its own line leaves no blank line; after an
                    // expression the newline is kept.
                    if (lastBlock != null && !(lastBlock is ExpressionNode))
                        source = source.TrimStart(new char[] { '\r', '\n' });
                    if (source != "")
                    {
                        currentBlock = SourceSegment.Create(kind, source);
                        if (currentBlock != null)
                        {
                            lastBlock = currentBlock;
                            m_templateBlocks.AddNode(currentBlock);
                        }
                    }
                }

                // Decide which kind of block we are starting.
                statementStart = tagStart + 3;
                // The kind character is read at tagStart + 2, so an opening marker too close to
                // the end to have one makes the block count as unterminated.
                if (tagStart + 2 >= strLength)
                {
                    unterminated = true;
                    break;
                }
                // Example: with the opening marker at index 4, the kind character is at 6 and the
                // body starts at 7; for a plain scriptlet the body starts at 6, because that
                // character belongs to the code.
                switch (src[tagStart + 2])
                {
                    case '!':
                        kind = NodeKind.Declaration;
                        break;
                    case '=':
                        kind = NodeKind.Expression;
                        break;
                    case '@':
                        kind = NodeKind.Statement;
                        break;
                    default: // It's just a scriptlet.
                        kind = NodeKind.Script;
                        statementStart--;
                        break;
                }

                // The search for the closing marker starts at the body, so a closing marker is not
                // matched inside the opening one.
                tagStart = src.IndexOf(string.Intern(TextDecoder.Decode("", 1734226189)), statementStart);
                if (tagStart == -1)
                {
                    unterminated = true;
                    break;
                }

                if (statementStart < tagStart)
                {
                    source = src.Substring(statementStart, tagStart - statementStart);
                    // Script and declaration bodies lose only leading line breaks, while
                    // expression and statement bodies are trimmed at both ends, so an expression
                    // does not carry stray newlines.
                    if (kind == NodeKind.Script || kind == NodeKind.Declaration)
                        source = source.TrimStart(new char[] { '\r', '\n' });
                    else if (kind == NodeKind.Expression || kind == NodeKind.Statement)
                        source = source.Trim(new char[] { '\r', '\n' });
                    if (source != "")
                    {
                        currentBlock = SourceSegment.Create(kind, source);
                        // A file-include statement stays in the body so its output appears at its
                        // own position; any other statement is a directive applied before
                        // generation.
                        if (kind == NodeKind.Statement)
                        {
                            lastBlock = currentBlock;
                            if (currentBlock is FileDirective)
                                m_templateBlocks.AddNode(currentBlock);
                            else
                                m_directiveBlocks.AddNode(currentBlock);
                        }
                        else if (kind == NodeKind.Declaration)
                        {
                            lastBlock = currentBlock;
                            m_declarationBlocks.AddNode(currentBlock);
                        }
                        else if (currentBlock != null)
                        {
                            lastBlock = currentBlock;
                            m_templateBlocks.AddNode(currentBlock);
                        }
                    }
                }

                // Move the pointers past the end of the block.
                kind = NodeKind.Content;
                // Moves two characters past the start of the closing marker; a body that is empty
                // or only line breaks adds no block.
                statementStart = tagStart + 2;
            }

            if (unterminated) return false;

            // Save the text after the last template.
            if (statementStart < strLength)
            {
                // Trailing text becomes Content, because kind was reset after the last block, and
                // it follows the same line-break rule as text between blocks.
                source = src.Substring(statementStart, strLength - statementStart);
                if (lastBlock != null && !(lastBlock is ExpressionNode))
                    source = source.TrimStart(new char[] { '\r', '\n' });
                if (source != "")
                {
                    currentBlock = SourceSegment.Create(kind, source);
                    if (currentBlock != null)
                    {
                        lastBlock = currentBlock;
                        m_templateBlocks.AddNode(currentBlock);
                    }
                }
            }
            // Reaching here means every opened block was closed; non-empty input with no markers
            // becomes a single Content block.
            return true;
        }
    }
}
