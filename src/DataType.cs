/*
 * Pairs a numeric code with a description; ToString returns the description, so displaying an
 * instance shows that text.
 */
namespace MbusOpcServerInterface
{
    public class DataType
    {
        public int Number { get; set; }
        public string Description { get; set; }

        public override string ToString()
        {
            return Description;
        }

    }
}
