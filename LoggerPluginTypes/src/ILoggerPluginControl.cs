/*
 * Logger plugin contract: the host supplies control, common and connection interfaces and fetches
 * the plugin's reflection event receiver.
 */
using Common;

namespace LoggerPluginTypes
{
    public interface ILoggerPluginControl
    {
        IReflectionEvent pubGetIReflectionEventInterface();

        void pubSetReflectionControlInterface(IReflectionControl parReflectionControl);

        void pubSetCommonInterface(ICommon parICommon);
        void pubValidate();
        void SetLoggerPluginConnection(IConnection conn);
    }
}
