/*
 * Disposable options query. Software and hardware options are checked by number, an application
 * flag is settable, and enabled options are listed as full and short strings.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using System;

    public interface IEnabledOptions : IDisposable
    {
        bool SoftwareOptionEnabled(int optionNumber);
        bool HardwareOptionEnabled(int optionNumber);
        bool ApplicationEnabled { get; set; }
        string OptionKeyString { get; }
        string[] EnabledOptionsStrings { get; }
        string[] EnabledOptionsShortStrings { get; }
    }
}
