/*
 * Base for blocks that store typed collections: each helper copies its sequence, element by
 * element, into an object collection and hands it to AddObjectList under the given name.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using System.Collections.Generic;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public abstract class AdvancedBlock : Block
    {
        public AdvancedBlock(string name)
            : base(name)
        { }

        /// <summary>
        /// Each double is boxed into the object list in enumeration order.
        /// </summary>
        public void AddDoubleList(string nameOfList, IEnumerable<double> dblList)
        {
            var objList = new List<object>();
            foreach (var dbl in dblList)
                objList.Add(dbl);
            AddObjectList(nameOfList, objList);
        }

        public void AddStringHashSet(string nameOfSet, IEnumerable<string> strSet)
        {
            // Because this is a set, duplicate strings are dropped, so "a", "b", "a" is stored as
            // two entries, and a HashSet does not promise any enumeration order.
            var objSet = new HashSet<object>();
            foreach (var str in strSet)
                objSet.Add(str);
            AddObjectList(nameOfSet, objSet);
        }

        public void AddStringPairList(string nameOfList, IEnumerable<KeyValuePair<string, string>> stringPairList)
        {
            var objList = new List<object>();
            foreach (var item in stringPairList)
                objList.Add(item);
            AddObjectList(nameOfList, objList);
        }

        public void AddTupleList(string nameOfList, IEnumerable<System.Tuple<string, string, bool>> tupleList)
        {
            var objList = new List<object>();
            foreach (var tuple in tupleList)
                objList.Add(tuple);
            AddObjectList(nameOfList, objList);
        }
    }
}
