/*
 * Asks the user for an app review.
 */
using System.Threading.Tasks;

namespace Sismologia.Forms.Interfaces
{
    public interface IReviewService
    {
        Task AskForReview();
    }
}
