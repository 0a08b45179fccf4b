/*
 * Event-argument classes that carry a chosen geocode result, an exception from a finished fetch,
 * and whether autocomplete is showing.
 */
using Obvodor.Framework.Google.Response;
using Obvodor.Resources;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Result = Obvodor.Framework.Google.Response.GeocodeResponse.Result;

namespace Obvodor.Views.CustomRenderers
{
    public class PlacesSelectionMadeArgs : EventArgs
    {
        /// <summary>
        /// Through the alias above, this is the geocode response's Result type.
        /// </summary>
        public Result Selection;
    }

    public class PlacesFetchFinishedArgs : EventArgs
    {
        public Exception Error;
    }

    public class PlacesAutocompleteArgs : EventArgs
    {
        public bool IsShowing;
    }
}
