// Stand-in for the Doozy UI package: src only names its namespace Doozy.Engine.
namespace Doozy.Engine
{
    internal static class Placeholder { }
}
