/*
 * Exposes the Xamarin Community Toolkit's XCT.Init call through an instance method.
 */
using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    sealed class XCTInitCaller
    {
        public void CallInit() => XCT.Init();
    }
}
