/*
 * Holds a TagTypeNumber with its description; ToString returns the description, so displaying an
 * instance shows that text.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MbusOpcServerInterface
{
    public class TagType
    {
        public TagTypeNumber Number { get; set; }
        public string Description { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
