/*
 * Writes each event as an XML element produced by a delegate. When Root is set and the output
 * reaches a seekable StreamWriter, the file is kept as one well-formed document. The first write
 * emits the XML declaration and the root wrapped around the first element. Each later write seeks
 * back over the closing root tag, appends the new element indented one level, and writes the
 * closing tag again. In every other case each element is written on its own.
 */
using log4net.Core;
using log4net.Layout;
using log4net.Util;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Torritix.Obviria.FrameworkCore;


namespace Torritix.Obviria.Logger.Log4NetLib.Layout
{
    sealed class XmlPatternLayout : SanitizedLayout
    {

        readonly Func<log4net.Core.LoggingEvent, XElement> _Format;

        /// <summary>
        /// Holds the closing root tag text and its length in the writer's encoding. A length of 0
        /// means this instance has not yet worked it out.
        /// </summary>
        string                                _RootEndElement;
        int                                   _RootEndElementByteLength;
        /// <summary>
        /// Template for the document root. Its children are replaced, so only its name and
        /// attributes shape the output.
        /// </summary>
        public XElement Root { get; set; }

        public XmlPatternLayout(Func<log4net.Core.LoggingEvent, XElement> format)
        {

            _Format = format;

        }

        public override void ActivateOptions()
        {

        }

        protected override void FormatMessage(TextWriter writer, log4net.Core.LoggingEvent loggingEvent)
        {

            XElement formattedElement = _Format(loggingEvent);

            if (Root != null && IsStreamWriter(writer, out StreamWriter streamWriter))
            {

                //if possible, seek the stream for deferred writing (doesn't work for StrignWriter)

                Stream baseStream = streamWriter.BaseStream;

                if (baseStream.CanSeek)
                {

                    // A stream whose position is below 6 is treated as a fresh file and gets the
                    // full document header. Anything further along is treated as an existing
                    // document to append to.
                    if (baseStream.Position < 6)
                    {

                        XDeclaration declaration = new XDeclaration("1.0", writer.Encoding.WebName, null);

                        XElement rootElementCopy = new XElement(Root);

                        rootElementCopy.ReplaceNodes(formattedElement);

                        string rootElementString = rootElementCopy.ToString();

                        // The text after the last newline is the closing root tag. For example,
                        // "<log>", a newline, "  <e/>", a newline and "</log>" yield "</log>",
                        // whose byte count is kept for later seeks.
                        int lastIndexOfNewLine = rootElementString.LastIndexOf(writer.NewLine, StringComparison.Ordinal);

                        _RootEndElement           = rootElementString.Substring(lastIndexOfNewLine + writer.NewLine.Length);
                        _RootEndElementByteLength = writer.Encoding.GetByteCount(_RootEndElement);

                        writer.Write(declaration);
                        writer.WriteLine();
                        // No trailing newline is written, so the stream ends exactly on the
                        // closing tag that later writes seek back over.
                        writer.Write(rootElementString);

                    }

                    else
                    {

                        // Reached when appending to a document this instance did not begin, so the
                        // closing tag is rebuilt from Root.
                        if (_RootEndElementByteLength == 0)
                        {

                            //If the root element contains sibling nodes, it could fake 'RootEndElement' thinking it's the end element.
                            //Change the root's value to a string to make it unambiguous.

                            XElement rootElementCopy = new XElement(Root);

                            rootElementCopy.ReplaceNodes(new XText(writer.NewLine));

                            string rootElementString = rootElementCopy.ToString();

                            int lastIndexOfNewLine = rootElementString.LastIndexOf(writer.NewLine, StringComparison.Ordinal);

                            _RootEndElement           = rootElementString.Substring(lastIndexOfNewLine + writer.NewLine.Length);
                            _RootEndElementByteLength = writer.Encoding.GetByteCount(_RootEndElement);

                        }

                        // Moves back from the current position by the closing tag's byte count, so
                        // the new element overwrites the tag. This assumes all earlier output has
                        // already reached the base stream.
                        baseStream.Seek(-_RootEndElementByteLength, SeekOrigin.Current);

                        XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();

                        foreach (string writeLine in formattedElement.ToString().Split(new[] {writer.NewLine}, StringSplitOptions.None))
                        {

                            writer.Write(xmlWriterSettings.IndentChars);

                            //XmlTextWriter writes newlines as entity codes, we want an unmolested value
                            writer.WriteLine(writeLine);

                        }

                        writer.Write(_RootEndElement);

                    }

                    return;

                }

            }

            // Reached when there is no Root, the writer is not a StreamWriter, or the stream
            // cannot seek. Each element is then written followed by a newline, with no declaration
            // or root.
            writer.WriteLine(formattedElement);

        }

        bool IsStreamWriter(TextWriter writer, out StreamWriter streamWriter)
        {

            // Unwraps log4net TextWriterAdapter layers one at a time through their Writer member
            // until it reaches a writer that is not an adapter. Only a StreamWriter yields true.
            while (true)
            {

                if (writer is TextWriterAdapter adapter)
                {

                    writer = (TextWriter) Torritix.Obviria.FrameworkCore.ExposedObject.From(adapter).Writer;
                    continue;

                }

                if (writer is StreamWriter output)
                {

                    streamWriter = output;

                    return true;

                }

                streamWriter = null;

                return false;

            }

        }

    }

}
