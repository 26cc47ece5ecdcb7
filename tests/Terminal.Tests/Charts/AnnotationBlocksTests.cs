using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Xunit;

namespace Terminal.Tests.Charts
{
    /// <summary>
    /// The chart panel shows its annotation blocks through one collection manager: the blocks'
    /// items, converted, block after block.
    /// </summary>
    public class AnnotationBlocksTests
    {
        [Fact]
        public void BlocksMakeOneCollectionInBlockOrderAndFollowTheirChanges()
        {
            var first = new SimpleItemBlock<int>();
            var second = new SimpleItemBlock<int>();
            first.ItemCollection.Add(1);
            // Each int item is shown as "#" and its value.
            var manager = new CollectionManager<string, int>(i => "#" + i);
            manager.AddItemBlock(first);
            manager.AddItemBlock(second);

            second.ItemCollection.Add(4);
            first.ItemCollection.Add(2);
            first.ItemCollection.Insert(0, 3);
            // Order follows the blocks, not the order of the changes: first holds 3, 1, 2 and
            // second holds 4.
            Assert.Equal(new[] { "#3", "#1", "#2", "#4" }, manager.Collection);

            // Move(0, 2) turns 3, 1, 2 into 1, 2, 3; RemoveAt(0) leaves 2, 3.
            first.ItemCollection.Move(0, 2);
            first.ItemCollection.RemoveAt(0);
            Assert.Equal(new[] { "#2", "#3", "#4" }, manager.Collection);

            // A removed block's items leave the collection and its later changes are ignored.
            manager.RemoveItemBlock(first);
            second.ItemCollection.Clear();
            first.ItemCollection.Add(5);
            Assert.Empty(manager.Collection);
        }
    }
}
