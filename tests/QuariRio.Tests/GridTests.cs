/*
 * Checks the extended grid through its test page. The query string sets the data rows (Region.Year
 * pairs, named Item1, Item2 and so on in order), the options to turn on, and what the page writes
 * to its log, its ticked list and its key lookup. Tests read the log of row events and the
 * rendered cells and attributes. They post buttons and sort links to see which state the grid
 * keeps across postbacks.
 */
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

        /// <summary>
        /// Trimmed so that assertions compare against the log text without the whitespace around
        /// it.
        /// </summary>
        private string Log
        {
            get { return site.Find( "#log" ).Text.Trim(); }
        }

        [Fact]
        public void RowEventsFollowEachRowsMode()
        {
            Open( "edit=1" );
            // Each entry gives a row's mode and index. Row 1 logs CreatedEdit before Edit, and the
            // final entry counts the three rows created.
            Assert.Equal( "ReadOnly:0 CreatedEdit:1 Edit:1 ReadOnly:2 RowsCreated:3:True", Log );
            // Adding select=1 must leave the log unchanged, so the edited row still reports Edit.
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
            // With no rows the header still renders, but it has no sort links until rows are
            // bound. The empty row spans all four columns, and the footer follows it.
            Open( "rows=&empty=1&footer=1&sort=1" );
            Assert.Equal( " |Name|Region|Year", site.Texts( "form table th" ) );
            Assert.Equal( "", site.Texts( "form table th a" ) );
            Assert.Equal( "No rows", site.Texts( "form table td[colspan='4']" ) );
            Assert.Equal( " |Total| | ", site.Texts( "form table tr:last-child td" ) );
            // No data rows exist, so only the footer and a row count of zero are logged.
            Assert.Equal( "Footer RowsCreated:0:True", Log );

            // Binds Item1 as South 2021 and Item2 as North 2020. Sorting on the third header cell
            // puts North's Item2 first, followed by the footer's Total.
            site.Type( "txtRows", "South.2021,North.2020" );
            site.Post( "#btnPost" );
            Assert.Equal( "Name|Region|Year", site.Texts( "#grid th a" ) );
            site.Post( "#grid th:nth-child(3) a" );
            Assert.Equal( "Item2|Item1|Total", site.Texts( "#grid td:nth-child(2)" ) );

            // With emptyrow=0 no empty row is drawn, but the footer still is.
            Open( "rows=&empty=1&footer=1&emptyrow=0" );
            Assert.Equal( "", site.Texts( "form table td[colspan]" ) );
            Assert.Equal( " |Total| | ", site.Texts( "form table tr:last-child td" ) );
        }

        [Fact]
        public void TickedRowsSurvivePostbackAndAreListed()
        {
            Open( "chk=1" );
            // Data row ids start at ctl02, so ctl02 and ctl04 are rows 0 and 2. chkAlso is a
            // second box whose tick must not count.
            site.Find( "#grid_ctl02_chk" ).Click();
            site.Find( "#grid_ctl04_chk" ).Click();
            site.Find( "#grid_ctl02_chkAlso" ).Click();
            site.Post( "#btnPost" );
            Assert.Equal( new[] { true, false, true }, site.Driver.FindElements( By.CssSelector( "#grid input[id$=_chk]" ) ).Select( e => e.Selected ) );
            Assert.Equal( "0,2", site.Find( "#ticked" ).Text );

            site.Find( "#grid_ctl02_chk" ).Click();
            site.Find( "#grid_ctl04_chk" ).Click();
            site.Post( "#btnPost" );
            Assert.Equal( "", site.Find( "#ticked" ).Text );
        }

        [Fact]
        public void GroupingHeadsEachGroupAndLinksItsBoxes()
        {
            // The two North 2020 rows share one group, and the grouped Region and Year columns
            // drop out of the header.
            Open( "group=Region,Year&chk=1&links=1&rows=North.2020,North.2020,North.2021,South.2021" );
            Assert.Equal( "North - 2020|North - 2021|South - 2021", site.Texts( "#grid td[colspan] span" ) );
            Assert.Equal( " |Name", site.Texts( "#grid th" ) );
            Assert.Equal( "1|1|1", site.Attributes( "#grid td[colspan]", "colspan" ) );
            // Each box's suffix is the index of its group's first row. Rows 0 and 1 share chk0,
            // while rows 2 and 3 open their own groups as chk2 and chk3. Group rows take no ctl
            // number.
            Assert.Equal( "grid_ctl02_chk0|grid_ctl03_chk0|grid_ctl04_chk2|grid_ctl05_chk3", site.Attributes( "#grid input[id*=_chk]:not([id$=Also])", "id" ) );
            Assert.Equal( "javascript:CheckAll('chk0');return false;|javascript:checkNone('chk0');return false;|"
                + "javascript:CheckAll('chk2');return false;|javascript:checkNone('chk2');return false;|"
                + "javascript:CheckAll('chk3');return false;|javascript:checkNone('chk3');return false;",
                site.Attributes( "#grid a", "onclick" ) );

            // Rebound in the sorting handler, the grid is grouped by the newly bound rows.
            Open( "group=Region&sort=1&rows=South.2021,North.2020" );
            // Before sorting, the groups follow bound order, South before North.
            Assert.Equal( "South|North", site.Texts( "#grid td[colspan] span" ) );
            site.Post( "#grid th:nth-child(3) a" );
            Assert.Equal( "North|South", site.Texts( "#grid td[colspan] span" ) );
            Assert.Equal( "Item2|Item1", site.Texts( "#grid td:nth-child(2)" ) );
        }

        [Fact]
        public void GroupsDifferByValueInOrderAndShowLinksOnlyWhenAsked()
        {
            // Only neighbouring rows with equal values merge, so the second A.B opens a fourth
            // group instead of joining the first.
            Open( "group=Region,Year&chk=1&rows=A.B,B.A,A.A,A.B" );
            Assert.Equal( "A - B|B - A|A - A|A - B", site.Texts( "#grid td[colspan] span" ) );
            Assert.Equal( "2|2|2|2", site.Attributes( "#grid td[colspan]", "colspan" ) );
            Assert.Equal( "", site.Texts( "#grid a" ) );
        }

        [Fact]
        public void GroupGroupsUntilRemoveGrouping()
        {
            Open( "" );
            site.Type( "txtGroup", "Region" );
            site.Post( "#btnGroup" );
            Assert.Equal( "North|South", site.Texts( "#grid td[colspan] span" ) );
            // Grouping is kept through a plain postback until Ungroup, after which the rows come
            // back in bound order.
            site.Post( "#btnPost" );
            Assert.Equal( "North|South", site.Texts( "#grid td[colspan] span" ) );
            site.Post( "#btnUngroup" );
            Assert.Equal( "", site.Texts( "#grid td[colspan] span" ) );
            Assert.Equal( "Item1|Item2|Item3", site.Texts( "#grid td:nth-child(2)" ) );
        }

        [Fact]
        public void HighlightedCellKeepsItsClassUntilUnhighlighted()
        {
            Open( "" );
            site.Type( "txtCell", "2,1" );
            site.Post( "#btnHighlight" );
            Assert.Equal( "Item2", site.Texts( "#grid td.gridrowselected" ) );
            // The highlight class survives a postback that does not touch it.
            site.Post( "#btnPost" );
            Assert.Equal( "Item2", site.Texts( "#grid td.gridrowselected" ) );
            site.Post( "#btnUnhighlight" );
            Assert.Equal( "", site.Texts( "#grid td.gridrowselected" ) );
        }

        [Fact]
        public void RowFromDataKeyFindsTheKeyedRowOrNull()
        {
            Open( "" );
            site.Type( "txtKey", "2" );
            site.Post( "#btnPost" );
            Assert.Equal( "Item2", site.Find( "#keyRow" ).Text );
            // No row has key 9, so the lookup reports none.
            site.Type( "txtKey", "9" );
            site.Post( "#btnPost" );
            Assert.Equal( "none", site.Find( "#keyRow" ).Text );
        }
    }
}
