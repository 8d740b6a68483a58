/*
 * Stores three strings and serializes them in Name, Expression, Domain order; Domain is the only
 * one given a value at construction.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    /// <summary>
    /// One named output expression, written as one SetupOutputVariable element.
    /// </summary>
    public class SetupOutputVariable
    {
        /// <summary>
        /// Domain starts as "Sweep"; Name and Expression stay null until set.
        /// </summary>
        public SetupOutputVariable()
        {
            mDomain = "Sweep";
        }
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public string Expression
        {
            get { return mExpression; }
            set { mExpression = value; }
        }
        public string Domain
        {
            get { return mDomain; }
            set { mDomain = value; }
        }

        /// <summary>
        /// A null Name or Expression, the state after construction, comes out as an empty element
        /// rather than being skipped.
        /// </summary>
        public virtual void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("SetupOutputVariable");
            writer.WriteElementString("Name", mName);
            writer.WriteElementString("Expression", mExpression);
            writer.WriteElementString("Domain", mDomain);
            writer.WriteEndElement();
        }

        private string mName;
        private string mExpression;
        private string mDomain;
    }

}
