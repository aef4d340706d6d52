// Stand-in for the host's language service (the module only resolves and keeps it).
namespace Puzzle.Predefine.Interfaces.Culture
{
    public interface ILanguageSupport
    {
    }
}
