/*
 * Declares a model class with no fields or properties.
 */
namespace Launcher.Models
{
    public class ServerSelectionModel
    {
    }
}
