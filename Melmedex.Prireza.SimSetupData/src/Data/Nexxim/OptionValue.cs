/*
 * Models one named simulator option whose value is a bool, int, double or string. The base class
 * carries only the name and has fallbacks: it reports kNumOptionTypes, returns an empty value
 * string and writes nothing. Each subclass stores a typed value, reports its own TOptionType,
 * renders the value as text and writes itself as one XML element named after the option. Callers
 * can hold mixed options as OptionValue and branch on SetupType or read OptionValueString without
 * knowing the concrete class. The name should be set, by constructor or OptionName, before ToXML,
 * because it becomes the element name.
 */
using System;
using System.Xml;

using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
    /// <summary>
    /// kNumOptionTypes is last, so its value (4) equals the number of real types, and the base
    /// class returns it to mean no type.
    /// </summary>
    public enum TOptionType { kOptBool, kOptInt, kOptReal, kOptString, kNumOptionTypes };

    public class OptionValue : Object
    {
        /// <summary>
        /// Protected so that the subclass constructors that take a name can assign it directly.
        /// </summary>
        protected string         m_OptionName;

        public OptionValue()
            : base()
        {
        }

        public string OptionName
        {
            get{return m_OptionName;}
            set{m_OptionName = value;}
        }

        public virtual TOptionType SetupType
        {
            get {return TOptionType.kNumOptionTypes;}
        }

        public virtual string OptionValueString
        {
            get {return "";}
        }

        /// <summary>
        /// Writes nothing, so a plain OptionValue adds no element to the output.
        /// </summary>
        public virtual void ToXML(XmlWriter writer)
        {
        }
    }

    public class BoolOptionValue : OptionValue
    {
        private bool            m_Value;

        public BoolOptionValue() : base()
        {
            m_Value = false;
        }

        public BoolOptionValue(bool value) : base()
        {
            m_Value = value;
        }

        public BoolOptionValue(string name, bool value) : base()
        {
            m_OptionName = name;
            m_Value = value;
        }

        /// <summary>
        /// Each subclass declares its own OptionValue property with its own type, so reading the
        /// typed value needs a reference to the concrete class.
        /// </summary>
        public bool OptionValue
        {
            get{return m_Value;}
            set{m_Value = value;}
        }

        public override TOptionType SetupType
        {
            get {return TOptionType.kOptBool;}
        }

        public override string OptionValueString
        {
            // Gives "True" or "False", the same text that ToXML writes.
            get {return m_Value.ToString();}
        }

        public override void ToXML(XmlWriter writer)
        {
            writer.WriteElementString(m_OptionName, m_Value.ToString());
        }
    }

    public class IntOptionValue : OptionValue
    {
        private int            m_Value;

        public IntOptionValue() : base()
        {
            m_Value = 0;
        }

        public IntOptionValue(int value) : base()
        {
            m_Value = value;
        }

        public IntOptionValue(string name, int value) : base()
        {
            m_OptionName = name;
            m_Value = value;
        }

        public int OptionValue
        {
            get{return m_Value;}
            set{m_Value = value;}
        }

        public override TOptionType SetupType
        {
            get {return TOptionType.kOptInt;}
        }

        public override string OptionValueString
        {
            get {return m_Value.ToString();}
        }

        public override void ToXML(XmlWriter writer)
        {
            writer.WriteElementString(m_OptionName, m_Value.ToString());
        }
    }

    public class RealOptionValue: OptionValue
    {
        private double            m_Value;

        public RealOptionValue() : base()
        {
            m_Value = 0.0;
        }

        public RealOptionValue(double value) : base()
        {
            m_Value = value;
        }

        public RealOptionValue(string name, double value) : base()
        {
            m_OptionName = name;
            m_Value = value;
        }

        public double OptionValue
        {
            get{return m_Value;}
            set{m_Value = value;}
        }

        public override TOptionType SetupType
        {
            get {return TOptionType.kOptReal;}
        }

        public override string OptionValueString
        {
            // Uses the current culture, so under a comma-decimal culture 0.5 reads "0,5" here
            // while ToXML writes "0.5".
            get {return m_Value.ToString();}
        }

        public override void ToXML(XmlWriter writer)
        {
            // The invariant culture keeps the element text independent of the machine's locale.
            writer.WriteElementString(m_OptionName, m_Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class StringOptionValue : OptionValue
    {
        private string            m_Value;

        /// <summary>
        /// Leaves m_Value null, unlike the other subclasses, which start at false or zero;
        /// OptionValueString then returns null.
        /// </summary>
        public StringOptionValue() : base()
        {
        }

        public StringOptionValue(string value) : base()
        {
            m_Value = value;
        }

        public StringOptionValue(string name, string value) : base()
        {
            m_OptionName = name;
            m_Value = value;
        }

        public string OptionValue
        {
            get{return m_Value;}
            set{m_Value = value;}
        }

        public override TOptionType SetupType
        {
            get {return TOptionType.kOptString;}
        }

        public override string OptionValueString
        {
            get {return m_Value;}
        }

        public override void ToXML(XmlWriter writer)
        {
            // The string becomes the element's text; XmlWriter escapes characters such as < and &
            // in it.
            writer.WriteElementString(m_OptionName, m_Value);
        }
    }
}
