/*
 * Declares an empty public class whose only constructor does nothing.
 */
namespace MelroZa_22
{
    public class PluginPlaceholder
    {
        public PluginPlaceholder()
        {

        }
    }
}
