using System;
using System.IO;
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
            ChromeOptions options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            options.AddArguments( "--headless", "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run",
                "--disable-background-networking", "--disable-component-update", "--disable-sync",
                "--user-data-dir=" + Directory.CreateTempSubdirectory().FullName );
            Driver = new ChromeDriver( ChromeDriverService.CreateDefaultService( "/usr/bin", "chromedriver" ), options );
        }

        public void Open( string page )
        {
            Driver.Navigate().GoToUrl( ( Environment.GetEnvironmentVariable( "QUARIRIO_URL" ) ?? "http://127.0.0.1:8091/" ) + page );
        }

        public IWebElement Find( string css )
        {
            return Driver.FindElement( By.CssSelector( css ) );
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
