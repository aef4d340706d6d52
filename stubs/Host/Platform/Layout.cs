// Stand-in for the host's saved layout of a widget.
namespace Puzzle.Predefine.Domains
{
    public class LayoutSave
    {
        public string Symbol { get; set; }

        public int OrderQty { get; set; }
    }
}
