// Stand-in for the extension's WindowsNTService: the Windows service control manager (status,
// startup type, start and stop of a service such as the Spooler).
using Newtonsoft.Json.Linq;

namespace Ixvevo.Stubs.ExtensionHost
{
    /// <summary>
    /// Commands 0x02 start, 0x04 stop, 0x08 status, 0x10 startup type, 0x20 set startup type, on
    /// the machine's "services".
    /// </summary>
    internal sealed class WindowsNTService : IRpcService
    {
        private const int FunctionNotFoundError = 1;
        private const int InvalidParameterError = 16;

        private const long Running = 4;
        private const long Stopped = 1;
        private const long Disabled = 4;

        private readonly Machine machine;

        internal WindowsNTService(Machine machine)
        {
            this.machine = machine;
        }

        public RpcReply Handle(long command, JObject parameters)
        {
            if (command != 0x02 && command != 0x04 && command != 0x08 && command != 0x10 && command != 0x20)
            {
                return RpcReply.Fail(FunctionNotFoundError);
            }
            JObject service = machine.FindByName("services", Machine.Text(parameters, "serviceName"));
            if (service == null)
            {
                return RpcReply.Fail(InvalidParameterError);
            }

            switch (command)
            {
                // Starting a running service or stopping a stopped one succeeds in this stub,
                // whereas the Windows service control manager fails both calls.
                case 0x02:
                    if (Machine.Number(service, "startupType") == Disabled)
                    {
                        return RpcReply.Fail(InvalidParameterError);
                    }
                    service["status"] = Running;
                    return RpcReply.Ok(true);
                case 0x04:
                    service["status"] = Stopped;
                    return RpcReply.Ok(true);
                case 0x08:
                    return RpcReply.Ok(Machine.Number(service, "status"));
                case 0x10:
                    return RpcReply.Ok(Machine.Number(service, "startupType"));
                default:
                    long startupType = Machine.Number(parameters, "startupType");
                    if (Machine.Text(parameters, "startupType") == null || startupType < 0 || startupType > 4)
                    {
                        return RpcReply.Fail(InvalidParameterError);
                    }
                    service["startupType"] = startupType;
                    return RpcReply.Ok(true);
            }
        }
    }
}
