/*
 * Drives the dropdown page in the shared headless browser. It checks that the ListBox is hidden
 * behind a flyout, that clicking items toggles them into the TextBox and the posted selection, and
 * that the flyout's height follows Rows. Each test opens the page afresh, so neither depends on
 * the other's clicks.
 */
using System;
using OpenQA.Selenium;
using Xunit;

namespace QuariRio.Tests
{
    /// <summary>
    /// MultiDropdownExtender on tests/site/Dropdown.aspx: a TextBox over a ListBox of Red, Green,
    /// Blue and Yellow, with Purple in the disabled list and Rows="3".
    /// </summary>
    [Collection( "site" )]
    public class DropdownTests
    {
        private readonly Site site;

        public DropdownTests( Site site )
        {
            this.site = site;
        }

        /// <summary>
        /// Matches a flyout item whose own text equals the argument exactly, and throws if no such
        /// item is in the page.
        /// </summary>
        private IWebElement Item( string text )
        {
            return site.Driver.FindElement( By.XPath( "//div[@class='flyout']/div[text()='" + text + "']" ) );
        }

        [Fact]
        public void PicksListBoxOptionsAndPostsThemBack()
        {
            site.Open( "Dropdown.aspx" );
            Assert.False( site.Find( "#colours" ).Displayed );
            site.Find( "#txtColours" ).Click();
            Assert.Equal( "Red|Green|Blue|Yellow|Purple", site.Texts( ".flyout div" ) );
            Assert.Equal( "Out of stock", Item( "Purple" ).GetAttribute( "title" ) );

            Item( "Red" ).Click();
            Item( "Green" ).Click();
            Assert.Equal( "Red, Green", site.Find( "#txtColours" ).GetAttribute( "value" ) );
            // Red and Green now carry selected, and Green, the one still under the pointer after
            // its click, also has selectedhover.
            Assert.Equal( "item selected|item selected selectedhover|item|item|item", site.Attributes( ".flyout div", "class" ) );
            Item( "Red" ).Click();
            Item( "Purple" ).Click();
            // Clicking Red again deselects it, and the disabled Purple is ignored, which leaves
            // only Green.
            Assert.Equal( "Green", site.Find( "#txtColours" ).GetAttribute( "value" ) );
            // The log records item values rather than texts, and the click on Purple adds no
            // entry.
            Assert.Equal( "selected:R selected:G deselected:R", site.Find( "#events" ).Text );

            // Clicks a point away from the control, which must close the flyout before the form is
            // posted.
            new OpenQA.Selenium.Interactions.Actions( site.Driver ).MoveToLocation( 600, 20 ).Click().Perform();
            Assert.False( site.Find( ".flyout" ).Displayed );
            site.Post( "#btnPost" );
            Assert.Equal( "G", site.Find( "#chosen" ).Text );
            Assert.Equal( "Green", site.Find( "#txtColours" ).GetAttribute( "value" ) );
        }

        [Fact]
        public void FlyoutShowsAtMostRowsItemsAtOnce()
        {
            site.Open( "Dropdown.aspx" );
            site.Find( "#txtColours" ).Click();
            object shown = ( (IJavaScriptExecutor)site.Driver ).ExecuteScript(
                "var box = document.querySelector( '.flyout' ).getBoundingClientRect();" +
                "return Array.prototype.filter.call( document.querySelectorAll( '.flyout div' )," +
                " function ( item ) { var r = item.getBoundingClientRect(); return r.top >= box.top && r.bottom <= box.bottom; } ).length;" );
            // Only three of the five items fit inside the flyout's box when Rows is 3.
            // ExecuteScript hands JavaScript numbers back as Int64, hence 3L and the conversion.
            Assert.Equal( 3L, Convert.ToInt64( shown ) );
        }
    }
}
