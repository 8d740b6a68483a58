/*
 * Tests the layout's object lists and the objects that group nets: nets, net classes, extended
 * nets and differential pairs. It also covers lookup of connectables by id, deletion and product
 * properties. Each test opens its own TestDb and works in its layout. Refusals come back either as
 * false or as EDBErrorException, and the assertions fix which of the two each call uses. Names
 * turns nets into an ordered name array. AddTop and Shape supply a signal layer and polygons on no
 * net for tests that need primitives.
 */
using System.Collections.Generic;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class LayoutTests
    {
        /// <summary>
        /// Keeps the enumeration order, so the comparisons check order as well as membership.
        /// </summary>
        static string[] Names(IEnumerable<Net> nets) => nets.Select(n => n.GetName()).ToArray();

        // Gives the layout the signal layer "top".
        static void AddTop(Layout layout)
        {
            var lc = new LayerCollection();
            lc.AddLayerTop(new StackupLayer("top", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            Assert.True(layout.SetLayerCollection(lc));
        }

        // A polygon (a connectable) on the layer "top", on no net.
        static Polygon Shape(Layout layout) => Polygon.Create(layout, "top", Net.FindByName(layout, ""), null);

        [Fact]
        public void LayoutListsGiveLiveObjectsOfTheirKindInOrder()
        {
            using var t = new TestDb();
            // Creates three nets in the order a, b, c.
            foreach (var name in new[] { "a", "b", "c" })
                Net.Create(t.Layout, name);
            // One object of each grouping kind, to show each list holds only its own kind.
            NetClass.Create(t.Layout, "cls");
            ExtendedNet.Create(t.Layout, "ext");
            DifferentialPair.Create(t.Layout, "pair");

            // Kept so it can be enumerated again after b is deleted.
            IEnumerable<Net> nets = t.Layout.Nets;
            Assert.Equal(new[] { "a", "b", "c" }, Names(nets));
            Assert.Equal(new[] { "a", "b", "c" }, Names(nets));   // a second enumeration starts again
            // Each list holds its own kind only: extended nets and pairs are not plain net classes.
            Assert.Equal(new[] { "cls" }, t.Layout.NetClasses.Select(c => c.GetName()));
            Assert.Equal(new[] { "ext" }, t.Layout.ExtendedNets.Select(c => c.GetName()));
            Assert.Equal(new[] { "pair" }, t.Layout.DifferentialPairs.Select(c => c.GetName()));
            Assert.Empty(t.Layout.Primitives);
            Assert.Empty(t.Layout.Groups);

            Net b = Net.FindByName(t.Layout, "b");
            // IsSameAs tells the owning layout apart from another cell's layout.
            Assert.True(b.GetLayout().IsSameAs(t.Layout));
            Assert.False(b.GetLayout().IsSameAs(Cell.Create(t.Db, CellType.CircuitCell, "other").GetLayout()));
            b.Delete();
            b.Delete();                                             // a second delete is silent
            Assert.Equal(new[] { "a", "c" }, Names(nets));          // also from a list taken before
            Assert.Equal(new[] { "a", "c" }, Names(t.Layout.Nets));

            using IEnumerator<Net> e = t.Layout.Nets.GetEnumerator();
            // Only a and c remain, so a third MoveNext fails.
            Assert.True(e.MoveNext() && e.MoveNext());
            Assert.False(e.MoveNext());
            // After Reset, enumeration starts again at the first net.
            e.Reset();
            Assert.True(e.MoveNext());
            Assert.Equal("a", e.Current.GetName());
        }

        [Fact]
        public void DeletedObjectRecordsAnError()
        {
            using var t = new TestDb();
            Net net = Net.Create(t.Layout, "gone");
            net.Delete();
            // Calls on a deleted net throw rather than returning an empty value.
            Assert.Throws<EDBErrorException>(() => net.GetName());
            Assert.Throws<EDBErrorException>(() => net.GetLayout());
        }

        [Fact]
        public void ConnectablesAreFoundByIdAsTheirOwnClass()
        {
            using var t = new TestDb();
            using var other = new TestDb();
            AddTop(t.Layout);
            Polygon g = Shape(t.Layout);
            ulong id = g.GetId();
            // A newly created polygon gets a valid id.
            Assert.NotEqual(Connectable.InvalidId, id);

            // The lookup returns the concrete class, here Polygon, not just a Connectable.
            Connectable found = Connectable.FindById(t.Layout, id);
            Assert.IsType<Polygon>(found);
            Assert.Equal(id, found.GetId());
            // With a type filter, the primitive type finds the polygon and the group type gives C#
            // null, not a null object.
            Assert.IsType<Polygon>(Connectable.FindById(t.Layout, LayoutObjType.Primitive, id));
            Assert.Null(Connectable.FindById(t.Layout, LayoutObjType.Group, id));
            // Ids are resolved only within the layout passed in.
            Assert.Null(Connectable.FindById(other.Layout, id));                    // another layout's
            Assert.Null(Connectable.FindById(t.Layout, Connectable.InvalidId));
            // An id far past any created one finds nothing.
            Assert.Null(Connectable.FindById(t.Layout, id + 1000000));
        }

        [Fact]
        public void ProductPropertiesKeepTheirKind()
        {
            using var t = new TestDb();
            Net net = Net.Create(t.Layout, "n");
            // Ids 1, 2 and 3 store an int, a double and a string.
            Assert.True(net.SetProductProperty(ProductId.Designer, 1, 42));
            Assert.True(net.SetProductProperty(ProductId.Designer, 2, 1.5));
            Assert.True(net.SetProductProperty(ProductId.Designer, 3, "text"));

            Assert.True(net.GetProductProperty(ProductId.Designer, 1, out int i));
            Assert.Equal(42, i);
            Assert.True(net.GetProductProperty(ProductId.Designer, 2, out double d));
            Assert.Equal(1.5, d);
            Assert.True(net.GetProductProperty(ProductId.Designer, 3, out string s));
            Assert.Equal("text", s);

            // Another kind than the stored one, or nothing stored, gives false.
            Assert.False(net.GetProductProperty(ProductId.Designer, 1, out string _));
            Assert.False(net.GetProductProperty(ProductId.Designer, 2, out int _));
            Assert.False(net.GetProductProperty(ProductId.Designer, 3, out double _));
            Assert.False(net.GetProductProperty(ProductId.Designer, 4, out int _));
            // The ids come back in any order, so they are sorted before comparing.
            Assert.Equal(new[] { 1, 2, 3 }, net.GetProductPropertyIds(ProductId.Designer).OrderBy(x => x));
            // A new net has no product properties.
            Assert.Empty(Net.Create(t.Layout, "m").GetProductPropertyIds(ProductId.Designer));
        }

        [Fact]
        public void NetsAreNamedFoundAndCarryObjects()
        {
            using var t = new TestDb();
            Net vdd = Net.Create(t.Layout, "vdd");
            Net sig = Net.Create(t.Layout, "sig");
            Assert.True(Net.FindByName(t.Layout, "vdd").IsSameAs(vdd));
            Assert.False(vdd.IsSameAs(sig));
            // A missing name gives a null object rather than throwing.
            Assert.True(Net.FindByName(t.Layout, "none").IsNull());
            // A duplicate name throws, both on create and on rename.
            Assert.Throws<EDBErrorException>(() => Net.Create(t.Layout, "vdd"));
            Assert.Throws<EDBErrorException>(() => sig.SetName("vdd"));
            // The refused rename leaves the old name in place.
            Assert.Equal("sig", sig.GetName());
            Assert.True(sig.SetName("data"));
            Assert.True(Net.FindByName(t.Layout, "data").IsSameAs(sig));

            Assert.False(vdd.IsPowerGround());
            Assert.True(vdd.SetIsPowerGround(true));
            Assert.True(vdd.IsPowerGround());
            // A new net belongs to no extended net and no class.
            Assert.True(vdd.GetExtendedNet().IsNull());
            Assert.Empty(vdd.NetClasses);

            AddTop(t.Layout);
            Polygon g = Shape(t.Layout), h = Shape(t.Layout);
            Assert.True(g.GetNet().IsNull());
            Assert.True(g.SetNet(vdd));
            // SetNet works the same through the Connectable base.
            Assert.True(((Connectable)h).SetNet(vdd));
            Assert.True(g.GetNet().IsSameAs(vdd));
            // vdd's primitives are listed in the order they were put on the net.
            Assert.Equal(new[] { g.GetId(), h.GetId() }, vdd.Primitives.Select(x => x.GetId()));
            // Moving g to sig also removes it from vdd.
            Assert.True(g.SetNet(sig));
            Assert.True(g.GetNet().IsSameAs(sig));
            Assert.Equal(new[] { g.GetId() }, sig.Primitives.Select(x => x.GetId()));
            Assert.Equal(new[] { h.GetId() }, vdd.Primitives.Select(x => x.GetId()));
            Assert.Empty(vdd.PadstackInstances);
            Assert.True(g.SetNet(Net.FindByName(t.Layout, "none")));                 // a null net: off its net
            Assert.True(g.GetNet().IsNull());
        }

        [Fact]
        public void NetClassesHoldEachNetOnce()
        {
            using var t = new TestDb();
            Net a = Net.Create(t.Layout, "a"), b = Net.Create(t.Layout, "b"), c = Net.Create(t.Layout, "c");
            NetClass power = NetClass.Create(t.Layout, "power");
            NetClass other = NetClass.Create(t.Layout, "other");
            Assert.True(NetClass.FindByName(t.Layout, "power").IsSameAs(power));
            Assert.True(NetClass.FindByName(t.Layout, "none").IsNull());
            Assert.True(power.SetDescription("supplies"));
            Assert.Equal("supplies", power.GetDescription());
            // Renaming to a name already in use throws.
            Assert.Throws<EDBErrorException>(() => other.SetName("power"));
            Assert.True(other.SetName("misc"));
            Assert.Equal("misc", other.GetName());

            Assert.False(power.IsPowerGround());                                    // no nets
            Assert.True(power.AddNet(b));
            // Nets lists a before b, although b was added first.
            Assert.True(power.AddNet(a));
            Assert.False(power.AddNet(a));                                          // already in it
            Assert.False(other.AddNet(a));                                          // in another class
            Assert.Equal(new[] { "a", "b" }, Names(power.Nets));
            Assert.True(power.ContainsNet(a));
            Assert.False(power.ContainsNet(c));
            // The net reports the one class it belongs to.
            Assert.True(a.NetClasses.Single().IsSameAs(power));

            // A class counts as power/ground only when every net in it does. With a set and b not,
            // it still gives false.
            a.SetIsPowerGround(true);
            Assert.False(power.IsPowerGround());                                    // b is not
            b.SetIsPowerGround(true);
            Assert.True(power.IsPowerGround());

            // Removal succeeds once, and a second removal gives false.
            Assert.True(power.RemoveNet(a));
            Assert.False(power.RemoveNet(a));
            Assert.False(power.ContainsNet(a));
            // Once removed, a can join another class.
            Assert.True(other.AddNet(a));
            Assert.Equal(new[] { "a" }, Names(other.Nets));
        }

        [Fact]
        public void ExtendedNetsHoldNets()
        {
            using var t = new TestDb();
            Net a = Net.Create(t.Layout, "a"), b = Net.Create(t.Layout, "b");
            ExtendedNet ext = ExtendedNet.Create(t.Layout, "ext");
            ExtendedNet ext2 = ExtendedNet.Create(t.Layout, "ext2");
            Assert.True(ExtendedNet.FindByName(t.Layout, "ext").IsSameAs(ext));
            Assert.True(ExtendedNet.FindByName(t.Layout, "none").IsNull());
            Assert.True(NetClass.FindByName(t.Layout, "ext").IsNull());             // not a plain net class

            Assert.True(ext.AddNet(a));
            Assert.True(ext.AddNet(b));
            // A net held by one extended net cannot join another.
            Assert.False(ext2.AddNet(a));                                           // held by ext
            Assert.Equal(new[] { "a", "b" }, Names(ext.Nets));
            Assert.True(ext.ContainsNet(b));
            Assert.True(a.GetExtendedNet().IsSameAs(ext));
            // Being in an extended net does not put a net in any net class.
            Assert.Empty(a.NetClasses);

            Assert.True(ext.RemoveNet(a));
            Assert.False(ext.RemoveNet(a));
            Assert.True(a.GetExtendedNet().IsNull());
            Assert.Equal(new[] { "b" }, Names(ext.Nets));
            // RemoveAllNets empties the extended net and releases every member.
            Assert.True(ext.RemoveAllNets());
            Assert.Empty(ext.Nets);
            Assert.True(b.GetExtendedNet().IsNull());
            // The released net can now join ext2.
            Assert.True(ext2.AddNet(a));
        }

        [Fact]
        public void ExtendedNetRefusalsLeaveNoMessage()
        {
            using var t = new TestDb();
            using var other = new TestDb();
            ExtendedNet ext = ExtendedNet.Create(t.Layout, "ext");
            // A net from another layout is refused with false.
            Assert.False(ext.AddNet(Net.Create(other.Layout, "f1")));               // a net of another layout
            Assert.Equal("ext", ext.GetName());                                     // the next call runs clean
            Net gone = Net.Create(t.Layout, "gone");
            gone.Delete();
            // A deleted net is refused here with false, unlike the getters on a deleted net, which
            // throw.
            Assert.False(ext.RemoveNet(gone));
            Assert.Empty(ext.Nets);
        }

        [Fact]
        public void DifferentialPairNetsAreItsPositiveAndNegativeNet()
        {
            using var t = new TestDb();
            Net other = Net.Create(t.Layout, "other");
            Net p = Net.Create(t.Layout, "p"), n = Net.Create(t.Layout, "n");
            // p is made the positive net and n the negative net.
            DifferentialPair pair = DifferentialPair.Create(t.Layout, "pair", p, n);
            Assert.True(DifferentialPair.FindByName(t.Layout, "pair").IsSameAs(pair));
            Assert.True(DifferentialPair.FindByName(t.Layout, "none").IsNull());
            Assert.True(pair.GetPositiveNet().IsSameAs(p));
            Assert.True(pair.GetNegativeNet().IsSameAs(n));
            Assert.Equal(new[] { "p", "n" }, Names(pair.Nets));                     // not every net of the layout
            Assert.True(pair.ContainsNet(n));
            Assert.False(pair.ContainsNet(other));
            // The members of a pair cannot be changed through AddNet or RemoveNet.
            Assert.False(pair.AddNet(other));
            Assert.False(pair.RemoveNet(p));

            // Swaps the two nets, so n becomes positive.
            Assert.True(pair.SetDifferentialPair(n, p));
            Assert.Equal(new[] { "n", "p" }, Names(pair.Nets));
            // Using the same net for both sides throws.
            Assert.Throws<EDBErrorException>(() => pair.SetDifferentialPair(p, p));
            Assert.True(pair.GetPositiveNet().IsSameAs(n));                         // unchanged

            // A pair created without nets has none and a null positive net.
            DifferentialPair empty = DifferentialPair.Create(t.Layout, "empty");
            Assert.Empty(empty.Nets);
            Assert.True(empty.GetPositiveNet().IsNull());
            // A duplicate pair name throws.
            Assert.Throws<EDBErrorException>(() => DifferentialPair.Create(t.Layout, "empty"));
        }
    }
}
