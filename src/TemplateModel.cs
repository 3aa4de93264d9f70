/*
 * Names one template file and holds its full path; ToString returns the name.
 */
namespace MbusOpcServerInterface
{
    public class TemplateModel
    {
        public string Name { get; set; }
        public string FilePath { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
