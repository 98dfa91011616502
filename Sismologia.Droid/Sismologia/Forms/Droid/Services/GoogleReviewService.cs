using System.Threading.Tasks;
using Sismologia.Forms.Interfaces;
using Xamarin.Google.Android.Play.Core.Review;

namespace Sismologia.Forms.Droid.Services
{
    /// <summary>
    /// Asks Google Play for its in-app review flow; Play decides whether it shows.
    /// </summary>
    public class GoogleReviewService : IReviewService
    {
        public async Task AskForReview()
        {
            var activity = Xamarin.Forms.Forms.Context as Android.App.Activity;
            if (activity == null)
                return;
            var manager = ReviewManagerFactory.Create(activity);
            var info = await manager.RequestReviewFlowAsync();
            await manager.LaunchReviewFlowAsync(activity, info);
        }
    }
}
