using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;


namespace Torritix.Obviria.Configuration.Transform
{
    /// <summary>
    ///     Imports an AppConfig file: <c>&lt;Configuration&gt;&lt;Group Name="…"&gt;&lt;Property Name="…"&gt;</c> with a
    ///     <c>&lt;Value&gt;</c> or a <c>&lt;ValueList&gt;</c> of them. The file's single top group is the class's scope
    ///     whatever its name (it is the AppConfig group's name); nested classes are nested groups of their name.
    /// </summary>
    public sealed class XmlImporter : IConfigImporter
    {

        readonly Stream _Stream;
        readonly bool _LeaveOpen;
        readonly Stack<XElement> _Scopes = new Stack<XElement>();

        public XmlImporter(Stream stream, bool leaveOpen)
        {

            _Stream = stream;
            _LeaveOpen = leaveOpen;

        }

        public void Start()
        {

            XDocument document = XDocument.Load(_Stream);
            if (!_LeaveOpen)
            {
                _Stream.Dispose();
            }

            _Scopes.Clear();
            _Scopes.Push(document.Root);

        }

        public bool EnterScope(string scopeName)
        {

            XElement current = _Scopes.Peek();
            XElement group = XmlConfigFormat.FindChild(current, XmlConfigFormat.GROUP, scopeName);

            if (group == null && _Scopes.Count == 1)
            {
                XElement[] groups = current.Elements(XmlConfigFormat.GROUP).ToArray();
                group = groups.Length == 1 ? groups[0] : null;
            }

            if (group == null)
            {
                return false;
            }

            _Scopes.Push(group);

            return true;

        }

        public bool TryGetValue(string propertyName, Type valueType, out object value)
        {

            XElement property = XmlConfigFormat.FindChild(_Scopes.Peek(), XmlConfigFormat.PROPERTY, propertyName);
            if (property == null || !XmlConfigFormat.HasValue(property))
            {
                value = null;
                return false;
            }

            value = XmlConfigFormat.ReadValue(property, valueType);

            return true;

        }

        public void ExitScope(string scopeName)
        {

            _Scopes.Pop();

        }

        public void Finish()
        {

            _Scopes.Clear();

        }

    }

}
