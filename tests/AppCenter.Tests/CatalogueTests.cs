/*
 * Checks how the catalogue follows the configured products, optional modules, partner and
 * command-line arguments. It covers which sources are listed and how they nest, which ones install
 * without the user choosing, which one is prioritized, and which user flow is picked. Each test
 * builds a fresh ProgramGraph, sets its Data, then asks the provider under test.
 */
using QuareFen.AppCenter.Installations;
using QuareFen.AppCenter.ViewModels;
using Xunit;

namespace QuareFen.AppCenter.Tests
{
    public class CatalogueTests
    {
        public CatalogueTests()
        {
            TestEnvironment.Init();
            TestEnvironment.Reset();
        }

        /// <summary>
        /// Renders sources as a comma-separated list of names, putting each source's children in
        /// brackets after its name, recursing through every level.
        /// </summary>
        private static string Describe(IEnumerable<InstallationSource> sources) =>
            string.Join(", ", sources.Select(s => s.Children.Count == 0 ? s.Name : $"{s.Name} [{Describe(s.Children)}]"));

        /// <summary>
        /// Lists each view model before its descendants, depth first, so nested items are judged as
        /// well as top-level ones.
        /// </summary>
        private static IEnumerable<InstallationSourceViewModelBase> Flatten(IEnumerable<InstallationSourceViewModelBase> items) =>
            items.SelectMany(i => new[] { i }.Concat(Flatten(i.Children)));

        /// <summary>
        /// The first row expects the PDF reader nested under the first source; the second expects
        /// it listed as a top-level source of its own.
        /// </summary>
        [Theory]
        [InlineData("mobioffice", "MobiOffice [MobiPDF Reader], MobiDrive")]
        [InlineData("mobipdf", "MobiOffice, MobiPDF, MobiDrive")]
        public void InstallationSourcesProvider_ListsThePdfProductByTheConfiguredProducts(string product, string expected)
        {
            using var graph = new ProgramGraph();
            graph.Data.Products = new List<string> { product };

            Assert.Equal(expected, Describe(graph.SourcesProvider.GetSources()));
        }

        /// <summary>
        /// Products and modules are space-separated, and a null partner means none. The silent row
        /// auto-installs all three even though one product is configured; a listed optional module
        /// limits it to the configured product and that module; a partner value limits it to the
        /// configured product; two configured products give none.
        /// </summary>
        [Theory]
        [InlineData("--silent", "mobidrive", "", null, "mobioffice mobipdf mobidrive")]
        [InlineData("", "mobioffice", "", null, "mobioffice mobipdf mobidrive")]
        [InlineData("", "mobioffice", "mobidrive", null, "mobioffice mobidrive")]
        [InlineData("", "mobioffice", "", "KeyRequiredRetail", "mobioffice")]
        [InlineData("", "mobipdf", "", null, "mobioffice mobipdf mobidrive")]
        [InlineData("", "mobipdf", "", "keyrequiredretail", "mobipdf")]
        [InlineData("", "mobidrive", "", null, "mobidrive")]
        [InlineData("", "mobioffice mobipdf", "", null, "")]
        public void AutoInstallationsProvider_ChoosesTheProductsThatInstallWithoutAChoice(string args, string products, string modules, string partner, string expected)
        {
            // The argument string is split on spaces, so the empty string gives no arguments at
            // all.
            using var graph = new ProgramGraph(args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            graph.Data.Products = products.Split(' ').ToList();
            // RemoveEmptyEntries turns an empty modules string into an empty list; products are
            // split without it, so they never come out empty.
            graph.Data.OptionalModules = modules.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            graph.Data.Partner = partner;

            var items = Flatten(graph.SourcesProvider.GetSources().Select(s => graph.ViewModel(s)));
            // Distinct drops repeated configuration names when more than one item maps to the same
            // one.
            var auto = items.Where(graph.AutoInstallations.IsAutoInstall).Select(i => i.InstallationSource.InstallConfigurationDataName).Distinct();

            Assert.Equal(expected, string.Join(" ", auto));
        }

        [Theory]
        [InlineData("mobipdf mobidrive", "MobiPDF")]
        [InlineData("", "")]
        public void PrioritizedInstallationsProvider_PrioritizesTheFirstConfiguredProduct(string products, string expected)
        {
            using var graph = new ProgramGraph();
            graph.Data.Products = products.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // Only top-level items are checked for IsPrioritized here; the expected result is the
            // first configured product alone, and nothing when no products are configured.
            var items = graph.SourcesProvider.GetSources().Select(s => graph.ViewModel(s));

            Assert.Equal(expected, string.Join(" ", items.Where(i => i.IsPrioritized).Select(i => i.InstallationSource.Name)));
        }

        [Theory]
        [InlineData("mobioffice mobipdf", UserFlow.MobiOffice)]
        [InlineData("mobipdf", UserFlow.MobiPDF)]
        [InlineData("mobidrive mobioffice", UserFlow.MobiDrive)]
        [InlineData("", UserFlow.MobiOffice)]
        public void UserFlowProvider_FollowsTheFirstConfiguredProduct(string products, UserFlow expected)
        {
            using var graph = new ProgramGraph();
            graph.Data.Products = products.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            Assert.Equal(expected, graph.UserFlow.GetUserFlow());
        }
    }
}
