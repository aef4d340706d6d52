// Stand-in for the host's language service (the module only resolves and keeps it).
namespace Puzzle.Predefine.Interfaces.Culture
{
    public interface ILanguageSupport
    {
    }

    /// <summary>
    /// The host's language service; the module calls nothing on it.
    /// </summary>
    public class LanguageSupport : ILanguageSupport
    {
    }
}
