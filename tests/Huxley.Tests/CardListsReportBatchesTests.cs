using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using Xunit;
using static Huxley.Tests.NewRecordKindsTests;
using static Huxley.Tests.ViewFieldsTests;
using static Huxley.Tests.ViewJoinTests;

namespace Huxley.Tests
{
    /// <summary>A card's identifiers, the custom list and price level names, report batches and the steps screens take for themselves, each by the screens' fields and buttons on a new file, read back after reopening.</summary>
    [Collection("Company file")]
    public class CardListsReportBatchesTests
    {
        [Fact]
        public void Identifiers_typed_on_a_new_card_are_kept_as_the_cards_letters()
        {
            using (var file = Start())
            {
                Click(file, "Card");
                var card = Loaded(file, UIViewType.Card);
                Field(card, null, "Name").Text = "Harbour Cafe";
                Field(card, null, "Identifiers").Text = "bab";
                Press(card, "Record");

                file.Reopen();
                var reopened = PayrollReachTests.Open(file, UIViewType.CardList, r => ((UICard)r).Name == "Harbour Cafe", UIViewType.Card);
                Assert.Equal("AB", Field(reopened, null, "Identifiers").Text);
            }
        }
    }
}
