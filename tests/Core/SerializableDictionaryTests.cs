/*
 * SerializableDictionary inside an XML-serialized settings object: the entries come back as
 * written (replacing the defaults the constructor sets), and the members after it still read.
 */
using System.IO;
using System.Xml.Serialization;
using Core;
using Xunit;

namespace ZomTests.Core
{
    public enum TestAction
    {
        Up,
        Fire
    }

    /// <summary>
    /// Public fields, so XmlSerializer writes and reads both members of each binding.
    /// </summary>
    public class TestBinding
    {
        public int Key;
        public bool Mouse;
    }

    public class TestSettings
    {
        public SerializableDictionary<TestAction, TestBinding> Bindings { get; set; }
        /// <summary>
        /// Serialized after the dictionary, so reading it back checks that the dictionary's reader
        /// leaves the XML at the next element.
        /// </summary>
        public float After { get; set; }

        /// <summary>
        /// The constructor always adds an Up binding with Key 1; XmlSerializer runs it before
        /// reading, so that default is already there when the stored entries are read.
        /// </summary>
        public TestSettings()
        {
            Bindings = new SerializableDictionary<TestAction, TestBinding>();
            Bindings.Add(TestAction.Up, new TestBinding { Key = 1 });
        }
    }

    public class SerializableDictionaryTests
    {
        [Fact]
        public void RoundTripsThroughXmlSerializer()
        {
            TestSettings settings = new TestSettings { After = 2.5f };
            // The indexer replaces the default Up binding rather than adding a second one.
            settings.Bindings[TestAction.Up] = new TestBinding { Key = 87 };
            settings.Bindings[TestAction.Fire] = new TestBinding { Mouse = true };

            XmlSerializer serializer = new XmlSerializer(typeof(TestSettings));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, settings);
            TestSettings read = (TestSettings)serializer.Deserialize(new StringReader(writer.ToString()));

            // Two entries, with Up holding 87, show that the stored entries replaced the default
            // rather than being added beside it.
            Assert.Equal(2, read.Bindings.Count);
            Assert.Equal(87, read.Bindings[TestAction.Up].Key);
            Assert.True(read.Bindings[TestAction.Fire].Mouse);
            Assert.Equal(2.5f, read.After);
        }
    }
}
