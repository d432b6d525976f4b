/*
 * Owns one headless Chromium session and gives the tests helpers to open a page, find elements,
 * type, post back, and read texts or attributes as '|'-joined strings. xUnit builds one Site for
 * every class in the "site" collection and disposes of it once at the end, which quits the
 * browser.
 */
using System;
using System.IO;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using Xunit;

namespace QuariRio.Tests
{
    /// <summary>
    /// Headless Chromium, driven by Debian's chromedriver, on the site that run.sh serves at
    /// QUARIRIO_URL.
    /// </summary>
    public sealed class Site : IDisposable
    {
        public readonly IWebDriver Driver;

        public Site()
        {
            // Each Site gets a new temporary profile directory, so no cookies or stored state
            // carry over from earlier sessions.
            ChromeOptions options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            options.AddArguments( "--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
                "--disable-background-networking", "--disable-component-update", "--disable-sync",
                "--user-data-dir=" + Directory.CreateTempSubdirectory().FullName );
            Driver = new ChromeDriver( ChromeDriverService.CreateDefaultService( "/usr/bin", "chromedriver" ), options );
        }

        public void Open( string page )
        {
            // The page is appended unchanged, so the base URL must end with a slash.
            Driver.Navigate().GoToUrl( ( Environment.GetEnvironmentVariable( "QUARIRIO_URL" ) ?? "http://127.0.0.1:8091/" ) + page );
        }

        public IWebElement Find( string css )
        {
            return Driver.FindElement( By.CssSelector( css ) );
        }

        public void Type( string id, string text )
        {
            Find( "#" + id ).Clear();
            Find( "#" + id ).SendKeys( text );
        }

        /// <summary>
        /// Clicks what posts the form back and waits until the page that answers replaces it.
        /// </summary>
        public void Post( string css )
        {
            IWebElement form = Find( "form" );
            Find( css ).Click();
            // Polls every 100 ms for up to about 30 seconds. Once the answering page replaces the
            // old form, reading it throws a stale-element WebDriverException, which ends the wait.
            // On time-out the method returns silently.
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

        public string Texts( string css )
        {
            // No match gives an empty string, which the tests use to assert that nothing is
            // rendered.
            return string.Join( "|", Driver.FindElements( By.CssSelector( css ) ).Select( e => e.Text ) );
        }

        public string Attributes( string css, string name )
        {
            return string.Join( "|", Driver.FindElements( By.CssSelector( css ) ).Select( e => e.GetAttribute( name ) ) );
        }

        public void Dispose()
        {
            Driver.Quit();
        }
    }

    [CollectionDefinition( "site" )]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
