using QuareFen.Configuration;
using QuareFen.Logging;

namespace QuareFen.AppCenter;

/// <summary>
/// Creates the program's file logger at the level the test configuration asks for.
/// </summary>
internal interface IAppCenterLoggerFactory
{
    MicrosoftLoggerImpl CreateLogger(ITestConfiguration testConfiguration);
}
