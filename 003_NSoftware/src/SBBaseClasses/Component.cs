/*
 * Empty class: it has no fields and only a public parameterless constructor.
 */
namespace SBBaseClasses
{
    public class Component
    {
        public Component()
        {
        }
    }
}
