// Stand-in for the maker's helper assembly Melmedex.Prireza.CoreDotNet (see README.md): a tree of named
// fields and child blocks, written as indented text of its own plain format:
//   $begin 'Name'
//     Field=value
//     List[2: a, b]
//   $end 'Name'
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Melmedex.Prireza.CoreDotNet.IO
{
    /// <summary>
    /// Collects entries in the order they are added. Add with a name and a value stores a
    /// ready-formatted "name=value" line, and Add with a block stores the child itself. The list
    /// adders store "name[count: items]", and AddDictionary stores a child block holding one field
    /// per pair. ToString writes each child one tab deeper between its own $begin and $end lines.
    /// Format puts strings in single quotes (matched before the IEnumerable case), writes bools in
    /// lower case, writes numbers in the invariant culture and writes null as empty text. Values
    /// are formatted when they are added, so later changes to an added value do not show in the
    /// output.
    /// </summary>
    public abstract class Block
    {
        private readonly List<object> m_Entries = new List<object>();

        protected Block(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public virtual void InjectFieldsInto(Block block)
        {
        }

        public void Add(string name, object value)
        {
            m_Entries.Add(name + "=" + Format(value));
        }

        public void Add(Block block)
        {
            m_Entries.Add(block);
        }

        public void AddObjectList(string name, IEnumerable<object> values)
        {
            var items = new List<string>();
            foreach (object value in values)
                items.Add(Format(value));
            m_Entries.Add(name + "[" + items.Count + ": " + string.Join(", ", items) + "]");
        }

        public void AddStringList(string name, IEnumerable<string> values)
        {
            AddObjectList(name, values);
        }

        public void AddDictionary<T>(string name, Dictionary<string, T> values)
        {
            var map = new DirectBuildBlock(name);
            if (values != null)
                foreach (var pair in values)
                    map.Add(pair.Key, pair.Value);
            Add(map);
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            Write(text, "");
            return text.ToString();
        }

        private void Write(StringBuilder text, string indent)
        {
            text.Append(indent).Append("$begin '").Append(Name).Append("'\n");
            foreach (object entry in m_Entries)
            {
                if (entry is Block child)
                    child.Write(text, indent + "\t");
                else
                    text.Append(indent).Append('\t').Append(entry).Append('\n');
            }
            text.Append(indent).Append("$end '").Append(Name).Append("'\n");
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null: return "";
                case string s: return "'" + s + "'";
                case bool b: return b ? "true" : "false";
                case System.IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                case IEnumerable list:
                    var items = new List<string>();
                    foreach (object item in list)
                        items.Add(Format(item));
                    return "[" + string.Join(", ", items) + "]";
                default: return value.ToString();
            }
        }
    }

    /// <summary>A block filled by its caller.</summary>
    public class DirectBuildBlock : Block
    {
        public DirectBuildBlock(string name) : base(name)
        {
        }
    }
}
