// Stand-in for the plug-in namespaces src only imports (DOTween, TextMesh Pro, DigitalRuby Tween): nobody's NuGet serves them.
// A namespace exists for `using` only once it holds a type, so each holds an empty placeholder.

namespace DG.Tweening
{
    internal static class Placeholder { }
}

namespace TMPro
{
    internal static class Placeholder { }
}

namespace DigitalRuby.Tween
{
    internal static class Placeholder { }
}
