/*
 * The tests cover SMAP, a keyed store of ints, floats, bools, strings and child maps, and the
 * three stream formats that write it. Sample builds one fixed tree of maps and AssertSample checks
 * every value in it. This lets RoundTrip write the sample with any FS_Serializer, rewind the
 * stream, read it into a new map and show that nothing was lost. Item and SubItem show how an
 * IFSSerializable object becomes a map named after its type and comes back as an object of the
 * same runtime type. The type-name tests fix the '>' nested form and the '+(...)' generic form of
 * those names.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using FastSerialization;
using FastSerialization.Binary;
using FastSerialization.SM;
using FastSerialization.XML;
using Xunit;

namespace Refugees.Tests
{
    public class FastSerializationTests
    {
        // The switch is read from the running app's runtimeconfig, so the library csproj's
        // EnableUnsafeBinaryFormatterSerialization does not reach the test host.
        static FastSerializationTests()
        {
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        }

        public enum Color { Red, Green, Blue }

        public class Item : IFSSerializable
        {
            public int Id;
            public string Name;
            public Item Child;

            public void OnSerialize(SMAP map)
            {
                map.Ints["id"] = Id;
                map.Strings["name"] = Name;
                // Child may be null, as SubItem's own child is in the tests, and the object form
                // of the indexer stores it as it is.
                map["child"] = Child;
            }

            public void OnDeserialize(SMAP map)
            {
                Id = map.Ints["id"];
                Name = map.Strings["name"];
                // The child is rebuilt from its stored type name, so a SubItem child comes back as
                // a SubItem.
                Child = map.GetObjAs<Item>("child");
            }
        }

        /// <summary>
        /// SubItem adds nothing; it exists to show that the runtime type is kept, not the declared
        /// field type.
        /// </summary>
        public class SubItem : Item { }

        /// <summary>
        /// ForeignMap is a type derived from SMAP that is written by the binary format only to show
        /// that reading refuses it.
        /// </summary>
        [Serializable]
        public class ForeignMap : SMAP { }

        static SMAP Sample()
        {
            var map = new SMAP { name = "root" };
            map.Ints["i"] = -7;
            map.Floats["f"] = 2.5f;
            map.Bools["b"] = true;
            map.Strings["s"] = "hello world";
            var child = new SMAP { name = "kid" };
            child.Ints["n"] = 3;
            // The grandchild map makes the tree two levels deep, so the nesting is written and
            // read on more than one level.
            child.Objects["grand"] = new SMAP { name = "g" };
            child.Objects["grand"].Strings["t"] = "deep";
            map.Objects["child"] = child;
            map.Objects["sibling"] = new SMAP { name = "sib" };
            map.Objects["sibling"].Floats["x"] = -0.25f;
            return map;
        }

        static void AssertSample(SMAP map)
        {
            Assert.Equal(-7, map.Ints["i"]);
            Assert.Equal(2.5f, map.Floats["f"]);
            Assert.True(map.Bools["b"]);
            Assert.Equal("hello world", map.Strings["s"]);
            SMAP child = map.Objects["child"];
            Assert.Equal("kid", child.name);
            Assert.Equal(3, child.Ints["n"]);
            Assert.Equal("g", child.Objects["grand"].name);
            Assert.Equal("deep", child.Objects["grand"].Strings["t"]);
            Assert.Equal("sib", map.Objects["sibling"].name);
            Assert.Equal(-0.25f, map.Objects["sibling"].Floats["x"]);
        }

        static SMAP RoundTrip(Stream stream, Func<SMAP, Stream, FS_Serializer> make)
        {
            FS_Serializer writer = make(Sample(), stream);
            writer.Write();
            writer.Close();
            // The stream is rewound, because after Write it stands at its end and Read would find
            // nothing.
            stream.Position = 0;
            var read = new SMAP();
            make(read, stream).Read();
            AssertSample(read);
            return read;
        }

        [Fact]
        public void MapHoldsTypedValuesAndChildren_MissingKeyGivesDefault()
        {
            SMAP map = Sample();
            // Setting a key a second time replaces its value. It is set back to -7 so that
            // AssertSample still passes.
            map.Ints["i"] = 8;
            Assert.Equal(8, map.Ints["i"]);
            map.Ints["i"] = -7;
            AssertSample(map);

            // A missing key gives the type's default (0, 0f, false or null) and does not throw.
            Assert.Equal(0, map.Ints["none"]);
            Assert.Equal(0f, map.Floats["none"]);
            Assert.False(map.Bools["none"]);
            Assert.Null(map.Strings["none"]);
            Assert.Null(map.Objects["none"]);
            Assert.Null(map["none"]);
        }

        [Fact]
        public void SmTextFormatRoundTripsThroughFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                // FileMode.Create empties the temp file. ReadWrite is needed because the same
                // stream is written and then read back.
                using (FileStream file = File.Open(path, FileMode.Create, FileAccess.ReadWrite))
                    RoundTrip(file, (m, s) => new SM_Serializer(m, s));
            }
            finally
            {
                // The temp file is deleted even when the round trip fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void XmlFormatRoundTrips_KeepsNamesAndNullChild()
        {
            var stream = new MemoryStream();
            var map = Sample();
            // The name holds '>', '+' and brackets, and it must come back exactly as written.
            map.name = "Ns.Outer>Inner+(System.Int32)";
            // A null child is kept as a key with a null value, not dropped.
            map.Objects["nothing"] = null;
            var blankFirst = new SMAP { name = "blank" };
            // An empty string placed before another value must not take up that value when it is
            // read.
            blankFirst.Strings["empty"] = "";
            blankFirst.Strings["after"] = "kept";
            // Keys with spaces, such as "day 2" and "no xml name", are not valid XML names, yet
            // they round trip.
            blankFirst.Ints["day 2"] = 3;
            map.Objects["no xml name"] = blankFirst;
            var writer = new FS_SerializerXML(map, stream);
            writer.Write();
            writer.Close();
            stream.Position = 0;

            var read = new SMAP();
            new FS_SerializerXML(read, stream).Read();
            AssertSample(read);
            Assert.Equal(map.name, read.name);
            Assert.True(read.Objects.ContainsKey("nothing"));
            Assert.Null(read.Objects["nothing"]);
            SMAP blank = read.Objects["no xml name"];
            Assert.Equal("", blank.Strings["empty"]);
            Assert.Equal("kept", blank.Strings["after"]);
            Assert.Equal(3, blank.Ints["day 2"]);
        }

        [Fact]
        public void BinaryFormatRoundTrips()
        {
            SMAP read = RoundTrip(new MemoryStream(), (m, s) => new FS_BinarySerializer(m, s));
            Assert.Equal("root", read.name);
        }

        [Fact]
        public void ObjectToMapAndBack_WithNestedAndGenericTypeNames()
        {
            var item = new Item { Id = 1, Name = "a", Child = new SubItem { Id = 2, Name = "b" } };
            SMAP itemMap = item.ToMap();
            // The map is named after the object's type, with '>' between the outer class and the
            // nested one.
            Assert.Equal("Refugees.Tests.FastSerializationTests>Item", itemMap.name);

            var holder = new SMAP();
            // The object is stored by the indexer, and reading that key rebuilds a new Item from
            // the stored map.
            holder["item"] = item;
            var back = Assert.IsType<Item>(holder["item"]);
            Assert.Equal(1, back.Id);
            Assert.Equal("a", back.Name);
            var child = Assert.IsType<SubItem>(back.Child);
            Assert.Equal(2, child.Id);
            Assert.Null(child.Child);
            // GetObj rebuilds the object the same way the indexer does, and it keeps the SubItem
            // child too.
            Assert.IsType<SubItem>(((Item)holder.GetObj("item")).Child);

            Type dic = typeof(FS_SerializationDictionary<Color, FS_SerializationList<Item>>);
            // The type arguments of a generic are written inside '+(...)' after its base name.
            Assert.Equal("FastSerialization.FS_SerializationList+(System.Int32)",
                typeof(FS_SerializationList<int>).GetFastSerializationTypeName());
            // ConstructType parses a name with nested generic arguments back into the same closed
            // type.
            Assert.Equal(dic, FS_Utility.ConstructType(dic.GetFastSerializationTypeName()));
        }

        [Fact]
        public void ListsDictionariesAndPairsRoundTrip()
        {
            var map = new SMAP();
            map["ints"] = new FS_SerializationList<int> { 3, 1, 2 };
            map["strings"] = new FS_SerializationList<string> { "x", "y" };
            // A null element keeps its place at index 1, and a SubItem element keeps its runtime
            // type.
            map["items"] = new FS_SerializationList<Item> { new Item { Id = 1 }, null, new SubItem { Id = 3 } };
            // Enum values work as dictionary keys.
            map["byColor"] = new FS_SerializationDictionary<Color, Item> { { Color.Blue, new Item { Id = 9 } } };
            map["byName"] = new FS_SerializationDictionary<string, float> { { "a", 1.5f }, { "b", -2f } };
            map["pair"] = new FS_Pair<float, bool> { key = 0.5f, value = true };

            Assert.Equal(new[] { 3, 1, 2 }, (FS_SerializationList<int>)map["ints"]);
            Assert.Equal(new[] { "x", "y" }, (FS_SerializationList<string>)map["strings"]);

            var items = (FS_SerializationList<Item>)map["items"];
            Assert.Equal(3, items.Count);
            Assert.Equal(1, items[0].Id);
            Assert.Null(items[1]);
            Assert.Equal(3, Assert.IsType<SubItem>(items[2]).Id);

            var byColor = (FS_SerializationDictionary<Color, Item>)map["byColor"];
            Assert.Equal(9, Assert.Single(byColor, p => p.Key == Color.Blue).Value.Id);
            Assert.Single(byColor);

            var byName = (FS_SerializationDictionary<string, float>)map["byName"];
            Assert.Equal(2, byName.Count);
            Assert.Equal(1.5f, byName["a"]);
            Assert.Equal(-2f, byName["b"]);

            var pair = (FS_Pair<float, bool>)map["pair"];
            Assert.Equal(0.5f, pair.key);
            Assert.True(pair.value);
        }

        [Fact]
        public void TypeNameThatNamesNoTypeOrNoSerializableTypeThrows()
        {
            var map = new SMAP();
            map.Objects["ghost"] = new SMAP { name = "No.Such.Type" };
            map.Objects["plain"] = new SMAP { name = "System.Text.StringBuilder" };

            // A map whose name matches no type throws when it is read as an object.
            Assert.Throws<Exception>(() => map["ghost"]);
            // ConstructType throws for a generic whose base name matches no type.
            Assert.Throws<Exception>(() => FS_Utility.ConstructType("No.Such.List+(System.Int32)"));
            // StringBuilder exists but is not IFSSerializable, so the error names the type as not
            // assignable.
            Exception e = Assert.Throws<Exception>(() => map.GetObj("plain"));
            Assert.Contains("not assignable", e.Message);
        }

        [Fact]
        public void BinaryReadRejectsTypeOutsideTheMapTypes()
        {
            var stream = new MemoryStream();
            // Only the map's own type is written, with no values, so any failure comes from the
            // type check.
            new FS_BinarySerializer(new ForeignMap(), stream).Write();
            stream.Position = 0;

            // Reading a ForeignMap into a plain SMAP throws SerializationException, because
            // ForeignMap is not one of the types the binary reader accepts.
            Assert.Throws<SerializationException>(() => new FS_BinarySerializer(new SMAP(), stream).Read());
        }
    }
}
