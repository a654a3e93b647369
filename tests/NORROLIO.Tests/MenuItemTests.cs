using NORROLIO.Model;
using Xunit;

namespace NORROLIO.Tests
{
    public class MenuItemTests
    {
        [Fact]
        public void ReselectingInsideTheSelectionHandlerRaisesOnceAndEntriesStartEnabled()
        {
            // MainWindowViewModel's menu handler sets ItemIsSelect = true again from inside its
            // own handler; a second notification would recurse without end.
            ItemModel item = new ItemModel() { ItemIndex = ItemNameEnum.ImportExport };
            int raised = 0;
            item.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "ItemIsSelect" && item.ItemIsSelect)
                {
                    raised++;
                    item.ItemIsSelect = true;
                }
            };

            item.ItemIsSelect = true;

            Assert.Equal(1, raised);
            Assert.True(item.ItemIsEnabled);
        }
    }
}
