// Stand-in for DOTween (DG.Tweening), a tweening library: src/ names its namespace only in using
// lines, so it holds one empty placeholder.
namespace DG.Tweening
{
    /// <summary>
    /// Placeholder: src/ names this namespace only in a using line.
    /// </summary>
    public static class DOTween
    {
    }
}
