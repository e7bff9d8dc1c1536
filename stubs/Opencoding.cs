// Stand-in for the Opencoding console (Opencoding.Console, Opencoding.CommandHandlerSystem): the app's files only import
// these namespaces, so each holds one empty marker type that lets the `using` lines compile.
namespace Opencoding.Console
{
    public static class ConsoleNamespace { }
}

namespace Opencoding.CommandHandlerSystem
{
    public static class CommandHandlerNamespace { }
}
