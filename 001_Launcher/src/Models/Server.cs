/*
 * Plain data holder describing a server by name, description and address.
 */
namespace Launcher.Models
{
    public class Server
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
    }
}
