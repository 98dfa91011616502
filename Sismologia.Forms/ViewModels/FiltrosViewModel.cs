/*
 * Supplies the minimum-magnitude choices for a filter page: a fixed set from 2 to 7, returned as a
 * new list on each read so callers cannot change the shared array.
 */
namespace Sismologia.Forms.ViewModels
{
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Sismologia.Forms.Interfaces;
    using global::Prism.Navigation;


    public class FiltrosViewModel : ViewModelBase
    {
        private IPreferenciasService _prefs;

        public FiltrosViewModel(IPreferenciasService prefs, INavigationService navigationService) : base(navigationService)
        {
            _prefs = prefs;
        }

        private static readonly int[] magnitudes = new[] { 2, 3, 4, 5, 6,7 };

        public List<int> Magnitudes => new List<int>(magnitudes);


    }
}
