/*
 * Optional engine inputs; a set ServiceProxyOverride receives submitted payloads.
 */
using Intuit.Applications.ServiceProxy;

namespace Intuit.Applications.TI.Core
{
    public class EngineDependencies
    {
        public IServiceProxy ServiceProxyOverride { get; set; }
    }
}
