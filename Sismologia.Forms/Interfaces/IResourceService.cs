/*
 * Looks up a text by its key through the indexer.
 */
namespace Sismologia.Forms.Interfaces
{
    public interface IResourceService
    {
        string this[string t] { get; }
    }
}
