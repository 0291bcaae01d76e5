/*
 * Pairs a text to show with the value it stands for.
 */
namespace elrirelViewModelHelper
{
    public class DisplayListObject
    {
        public string Description { get; set; }

        public object Value { get; set; }
    }
}
