/*
 * Shows recent earthquakes on a map along with the comments of one selected earthquake. When
 * navigated to with a "temblor" parameter, it selects that earthquake and fetches lists from three
 * sources filtered by the user's minimum magnitude preference. The selected earthquake is added if
 * no source returned it, and the result replaces TembloresMapa in one pass. Selecting an
 * earthquake, either on arrival or through SeleccionarTemblorCommand, copies its comments into
 * Comentarios. The other commands go back, reset to the main page, or open the detail view, which
 * on UWP goes through BlankPage.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Sismologia.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sismologia.Forms.ViewModels
{
    public class MapaViewModel : ViewModelBase
    {
        private ITembloresService _temblores;
        private readonly IComentariosService _comentariosService;
        private readonly IPreferenciasService _preferenciasService;

        /// <summary>
        /// Public so the view can bind to the ad service directly.
        /// </summary>
        public IAdsService AdsService { get; }

        public MapaViewModel(ITembloresService temblores,
            INavigationService navigationService,
            IComentariosService comentariosService,
            IPreferenciasService preferenciasService, IAdsService adsService) : base(navigationService)
        {
            _temblores = temblores;
            _comentariosService = comentariosService;
            _preferenciasService = preferenciasService;
            AdsService = adsService;
        }


        /// <summary>
        /// Cleared and refilled rather than replaced, so bound views keep the same collection
        /// instance.
        /// </summary>
        public ObservableCollection<Comentario> Comentarios { get; set; } = new ObservableCollection<Comentario>();
        /// <summary>
        /// The private setter means only the clear-and-refill in OnNavigatedTo changes its
        /// contents.
        /// </summary>
        public ObservableCollection<Temblor> TembloresMapa { get; private set; } = new ObservableCollection<Temblor>();

        public Temblor TemblorSeleccionado
        {
            get { return _temblorSeleccionado; }
            private set { SetProperty(ref _temblorSeleccionado, value); }
        }

        private Temblor _temblorSeleccionado;


        /// <summary>
        /// A null argument is ignored, leaving the previous selection and comments in place. An
        /// earthquake whose Comentarios is null leaves the comment list empty.
        /// </summary>
        public void SeleccionaTemblor(Temblor temblor)
        {
            if (temblor == null)
                return;
            TemblorSeleccionado = temblor;

            Comentarios.Clear();
            if (temblor.Comentarios != null)
            {
                foreach (var comentario in temblor.Comentarios)
                    Comentarios.Add(comentario);
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Without this key nothing is selected or loaded, and the map keeps its previous
            // contents.
            if (parameters.ContainsKey("temblor"))
            {
                SeleccionaTemblor(parameters["temblor"] as Temblor);

                // Results are gathered here first and published once, so the map does not update
                // after each source.
                var tembloresMapa = new List<Temblor>();

                // The same minimum magnitude filter is passed to all three source queries.
                var minMagnitude = _preferenciasService.ObtieneFiltroMagnitudMinima();

                try
                {
                    // Each source is queried in its own try block, one after another. A source
                    // that throws contributes nothing, and the remaining sources are still
                    // queried.
                    var temblores = await _temblores.ObtenerTemblores("USGS", false, 0, 0, 0, minMagnitude, null);
                    if (temblores != null)
                        tembloresMapa.AddRange(temblores);
                }
                catch (Exception)
                {

                }
                try
                {
                    var temblores = await _temblores.ObtenerTemblores("Chile", false, 0, 0, 0, minMagnitude, null);
                    if (temblores != null)
                        tembloresMapa.AddRange(temblores);
                }
                catch (Exception)
                {

                }

                try
                {
                    var temblores = await _temblores.ObtenerTemblores("Mexico", false, 0, 0, 0, minMagnitude, null);
                    if (temblores != null)
                        tembloresMapa.AddRange(temblores);
                }
                catch (Exception)
                {

                }

                // Matching is by Id. If the sources return A and B and the selection is C, the
                // list ends as A, B, C. If one of them already returned C, it is not added twice.
                if (!tembloresMapa.Any(tx => tx.Id == TemblorSeleccionado.Id))
                    tembloresMapa.Add(TemblorSeleccionado);

                // Cleared and refilled item by item, so the bound collection instance is kept.
                TembloresMapa.Clear();
                foreach (var temblor in tembloresMapa)
                {
                    TembloresMapa.Add(temblor);
                }
            }
        }

        public ICommand CerrarCommand => new Command(async () =>
        {

            await NavigationService.GoBackAsync();
        });

        public ICommand MainViewCommand => new Command(async () =>
        {

            // The leading slash resets the navigation stack to the main page.
            await NavigationService.NavigateAsync("/MyNavigationPage/MainPage");
        });

        private ICommand _seleccionarTemblorCommand;

        /// <summary>
        /// Created once on first read; null arguments from the view are ignored.
        /// </summary>
        public ICommand SeleccionarTemblorCommand => _seleccionarTemblorCommand
            ?? (_seleccionarTemblorCommand = new Command<Temblor>((Temblor temblor) =>
            {
                if (temblor != null)
                    SeleccionaTemblor(temblor);
            }));

        private ICommand _detalleTemblorCommand;

        public ICommand DetalleTemblorCommand => _detalleTemblorCommand
            ?? (_detalleTemblorCommand = new Command<Temblor>(async (Temblor temblor) =>
            {
                var parameters = new NavigationParameters();
                // The current selection is sent as the parameter, whatever item the command
                // receives.
                parameters.Add("temblor", TemblorSeleccionado);
                // On UWP the detail view is reached through BlankPage, with the target page name
                // passed in "vista".
                if (DeviceInfo.Platform == DevicePlatform.UWP)
                {
                    parameters.Add("vista", "DetalleTemblor");
                    await NavigationService.NavigateAsync("BlankPage", parameters);
                }
                else
                {
                    await NavigationService.NavigateAsync("DetalleTemblor", parameters);
                }
            }));
    }
}
