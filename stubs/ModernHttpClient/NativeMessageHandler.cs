// Stand-in for ModernHttpClient's NativeMessageHandler (the package is not served): on this
// platform the native handler is the managed HttpClientHandler, with the platform's own
// certificate checks.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification, object cookieHandler)
        {
        }
    }
}
