/*
 * Round-trips SerializableSortedList, SerializableDictionary and SerializableStack through
 * JsonUtility and checks that the entries, the key order and the stack order come back.
 */
using System;
using UnityEngine;
using Valvalix.Unity.Collections;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class SerializableCollectionTests
    {
        [Serializable]
        public class Holder
        {
            public SerializableSortedList<string, int> sorted = new SerializableSortedList<string, int>();
            public SerializableDictionary<int, string> dictionary = new SerializableDictionary<int, string>();
            public SerializableStack<int> stack = new SerializableStack<int>();
        }

        [Fact]
        public void EntriesSurviveJsonUtility()
        {
            var holder = new Holder();
            holder.sorted.Add("b", 2);
            // The keys are added out of order, yet the sorted list still reads back as a, b.
            holder.sorted.Add("a", 1);
            holder.dictionary.Add(7, "seven");
            holder.dictionary.Add(3, "three");
            holder.stack.Push(1);
            holder.stack.Push(2);

            var read = JsonUtility.FromJson<Holder>(JsonUtility.ToJson(holder));

            Assert.Equal(new[] { "a", "b" }, read.sorted.Keys);
            Assert.Equal(2, read.sorted["b"]);
            Assert.Equal(2, read.dictionary.Count);
            Assert.Equal("seven", read.dictionary[7]);
            // The stack enumerates from its top, so 2 comes before 1, the reverse of the order
            // they were pushed.
            Assert.Equal(new[] { 2, 1 }, read.stack);
        }
    }
}
