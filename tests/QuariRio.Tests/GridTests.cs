using System.Linq;
using OpenQA.Selenium;
using Xunit;

namespace QuariRio.Tests
{
    /// <summary>
    /// ExtendedGridView on tests/site/Default.aspx: three rows by default (Item1 North 2020,
    /// Item2 North 2021, Item3 South 2020), keyed by a hidden Id column.
    /// </summary>
    [Collection( "site" )]
    public class GridTests
    {
        private readonly Site site;

        public GridTests( Site site )
        {
            this.site = site;
        }

        private void Open( string query )
        {
            site.Open( "Default.aspx?" + query );
        }

        private void Type( string id, string text )
        {
            site.Find( "#" + id ).Clear();
            site.Find( "#" + id ).SendKeys( text );
        }

        private void Post( string css )
        {
            IWebElement form = site.Find( "form" );
            site.Find( css ).Click();
            for ( int i = 0; i < 300; i++ )
            {
                try
                {
                    _ = form.Displayed;
                    System.Threading.Thread.Sleep( 100 );
                }
                catch ( WebDriverException )
                {
                    return;
                }
            }
        }

        private string Texts( string css )
        {
            return string.Join( "|", site.Driver.FindElements( By.CssSelector( css ) ).Select( e => e.Text ) );
        }

        private string Log
        {
            get { return site.Find( "#log" ).Text.Trim(); }
        }

        [Fact]
        public void RowEventsFollowEachRowsMode()
        {
            Open( "edit=1" );
            Assert.Equal( "ReadOnly:0 CreatedEdit:1 Edit:1 ReadOnly:2 RowsCreated:3:True", Log );
            Open( "edit=1&select=1" );
            Assert.Equal( "ReadOnly:0 CreatedEdit:1 Edit:1 ReadOnly:2 RowsCreated:3:True", Log );
        }

        [Fact]
        public void FooterEventFiresOnceAndOnlyWithShowFooter()
        {
            Open( "footer=1" );
            Assert.Equal( "ReadOnly:0 ReadOnly:1 ReadOnly:2 Footer RowsCreated:3:True", Log );
            Open( "" );
            Assert.DoesNotContain( "Footer", Log );
        }

        [Fact]
        public void EmptyGridShowsHeaderEmptyRowAndFooterUntilRowsAreBound()
        {
            Open( "rows=&empty=1&footer=1&sort=1" );
            Assert.Equal( " |Name|Region|Year", Texts( "form table th" ) );
            Assert.Equal( "", Texts( "form table th a" ) );
            Assert.Equal( "No rows", Texts( "form table td[colspan='4']" ) );
            Assert.Equal( " |Total| | ", Texts( "form table tr:last-child td" ) );
            Assert.Equal( "Footer RowsCreated:0:True", Log );

            Type( "txtRows", "South.2021,North.2020" );
            Post( "#btnPost" );
            Assert.Equal( "Name|Region|Year", Texts( "#grid th a" ) );
            Post( "#grid th:nth-child(3) a" );
            Assert.Equal( "Item2|Item1|Total", Texts( "#grid td:nth-child(2)" ) );

            Open( "rows=&empty=1&footer=1&emptyrow=0" );
            Assert.Equal( "", Texts( "form table td[colspan]" ) );
            Assert.Equal( " |Total| | ", Texts( "form table tr:last-child td" ) );
        }

        [Fact]
        public void TickedRowsSurvivePostbackAndAreListed()
        {
            Open( "chk=1" );
            site.Find( "#grid_ctl02_chk" ).Click();
            site.Find( "#grid_ctl04_chk" ).Click();
            site.Find( "#grid_ctl02_chkAlso" ).Click();
            Post( "#btnPost" );
            Assert.Equal( new[] { true, false, true }, site.Driver.FindElements( By.CssSelector( "#grid input[id$=_chk]" ) ).Select( e => e.Selected ) );
            Assert.Equal( "0,2", site.Find( "#ticked" ).Text );

            site.Find( "#grid_ctl02_chk" ).Click();
            site.Find( "#grid_ctl04_chk" ).Click();
            Post( "#btnPost" );
            Assert.Equal( "", site.Find( "#ticked" ).Text );
        }

        private string Attributes( string css, string name )
        {
            return string.Join( "|", site.Driver.FindElements( By.CssSelector( css ) ).Select( e => e.GetAttribute( name ) ) );
        }

        [Fact]
        public void GroupingHeadsEachGroupAndLinksItsBoxes()
        {
            Open( "group=Region,Year&chk=1&links=1&rows=North.2020,North.2020,North.2021,South.2021" );
            Assert.Equal( "North - 2020|North - 2021|South - 2021", Texts( "#grid td[colspan] span" ) );
            Assert.Equal( " |Name", Texts( "#grid th" ) );
            Assert.Equal( "1|1|1", Attributes( "#grid td[colspan]", "colspan" ) );
            Assert.Equal( "grid_ctl02_chk0|grid_ctl03_chk0|grid_ctl04_chk2|grid_ctl05_chk3", Attributes( "#grid input[id*=_chk]:not([id$=Also])", "id" ) );
            Assert.Equal( "javascript:CheckAll('chk0');return false;|javascript:checkNone('chk0');return false;|"
                + "javascript:CheckAll('chk2');return false;|javascript:checkNone('chk2');return false;|"
                + "javascript:CheckAll('chk3');return false;|javascript:checkNone('chk3');return false;",
                Attributes( "#grid a", "onclick" ) );
        }

        [Fact]
        public void GroupsDifferByValueInOrderAndShowLinksOnlyWhenAsked()
        {
            Open( "group=Region,Year&chk=1&rows=A.B,B.A,A.A,A.B" );
            Assert.Equal( "A - B|B - A|A - A|A - B", Texts( "#grid td[colspan] span" ) );
            Assert.Equal( "2|2|2|2", Attributes( "#grid td[colspan]", "colspan" ) );
            Assert.Equal( "", Texts( "#grid a" ) );
        }

        [Fact]
        public void GroupGroupsUntilRemoveGrouping()
        {
            Open( "" );
            Type( "txtGroup", "Region" );
            Post( "#btnGroup" );
            Assert.Equal( "North|South", Texts( "#grid td[colspan] span" ) );
            Post( "#btnPost" );
            Assert.Equal( "North|South", Texts( "#grid td[colspan] span" ) );
            Post( "#btnUngroup" );
            Assert.Equal( "", Texts( "#grid td[colspan] span" ) );
            Assert.Equal( "Item1|Item2|Item3", Texts( "#grid td:nth-child(2)" ) );
        }

        [Fact]
        public void HighlightedCellKeepsItsClassUntilUnhighlighted()
        {
            Open( "" );
            Type( "txtCell", "2,1" );
            Post( "#btnHighlight" );
            Assert.Equal( "Item2", Texts( "#grid td.gridrowselected" ) );
            Post( "#btnPost" );
            Assert.Equal( "Item2", Texts( "#grid td.gridrowselected" ) );
            Post( "#btnUnhighlight" );
            Assert.Equal( "", Texts( "#grid td.gridrowselected" ) );
        }

        [Fact]
        public void RowFromDataKeyFindsTheKeyedRowOrNull()
        {
            Open( "" );
            Type( "txtKey", "2" );
            Post( "#btnPost" );
            Assert.Equal( "Item2", site.Find( "#keyRow" ).Text );
            Type( "txtKey", "9" );
            Post( "#btnPost" );
            Assert.Equal( "none", site.Find( "#keyRow" ).Text );
        }
    }
}
