/*
 * Signs the user in through a browser-based WebAuthenticator flow against the app's auth endpoint
 * for a chosen identity provider, and keeps the resulting Usuario in memory and as JSON in the app
 * data directory. The constructor reloads a saved user so EstaLogeado reports a session across
 * restarts, and CerrarSesion removes both copies. Failures while reading, writing or
 * authenticating are swallowed and show up only as a null user.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sismologia.Forms.Interfaces;
using Sismologia.Forms.Models;
using Xamarin.Essentials;

namespace Sismologia.Forms.Services
{
	public class LoginService: ILoginService
	{
		/// <summary>
		/// One path serves loading in the constructor, saving after sign-in and deleting on
		/// sign-out.
		/// </summary>
		readonly string Filename = Path.Combine(FileSystem.AppDataDirectory, "usuario.json");

		readonly string authenticationUrl = Constants.ApiUrl + "auth/";

		Usuario? _usuario;
		readonly IPersistenciaService _persistenciaService;

		public LoginService(IPersistenciaService persistencia)
		{
			_persistenciaService = persistencia;
			_usuario = null;
			try
			{
				if (_persistenciaService.ExisteArchivo(Filename))
				{
					var json = _persistenciaService.LeerArchivo(Filename);
					_usuario = JsonConvert.DeserializeObject<Usuario>(json);
				}
			}
			catch (Exception)
			{
			}
		}

		public async Task<Usuario?> AutenticarAsync(ProveedorIdentidad pi)
		{
			Usuario? result = null;

			// Providers not listed here leave the result null.
			switch (pi)
			{
				case ProveedorIdentidad.Facebook:
					result = await OnAuthenticate("Facebook");
					break;
				case ProveedorIdentidad.Google:
					result = await OnAuthenticate("Google");
					break;
				case ProveedorIdentidad.Microsoft:
					result = await OnAuthenticate("Microsoft");
					break;
				case ProveedorIdentidad.Twitter:
					result = await OnAuthenticate("Twitter");
					break;
			}

			return result;
		}

		public Task CerrarSesion()
		{
			try
			{
				_usuario = null;
				_persistenciaService.BorrarArchivo(Filename);
			}
			catch (Exception)
			{
			}
			return Task.CompletedTask;
		}
		public Usuario? EstaLogeado()
		{
			return _usuario;
		}

		async Task<Usuario?> OnAuthenticate(string scheme)
		{
			try
			{
				WebAuthenticatorResult? r = null;

				if (scheme.Equals("Apple")
					 && DeviceInfo.Platform == DevicePlatform.iOS
					 && DeviceInfo.Version.Major >= 13)
				{
					r = await AppleSignInAuthenticator.AuthenticateAsync();
				}
				else
				{
					var authUrl = new Uri(authenticationUrl + scheme);
					var callbackUrl =new Uri("sismologia://");

					r = await WebAuthenticator.AuthenticateAsync(authUrl, callbackUrl);
				}

				// An access token is preferred; the id token is used only when no access token
				// came back.
				var token = r?.AccessToken ?? r?.IdToken;

				if (!string.IsNullOrEmpty(token))
				{
					UserInfo? userInfo = null;
					if (r.Properties.ContainsKey("userinfo"))
					{
						userInfo = JsonConvert.DeserializeObject<UserInfo>(Uri.UnescapeDataString(r.Properties["userinfo"]));
					}
					// The provider is recovered by parsing the scheme name, so schemes must match
					// ProveedorIdentidad member names; name and picture stay null without a
					// userinfo property.
					var result = new Usuario
					{
						AccessToken = token,
						ProveedorIdentidad = (ProveedorIdentidad)Enum.Parse(typeof(ProveedorIdentidad), scheme),
						UserName = userInfo?.Name,
						UserProfilePicture = userInfo?.ImageUri,
						SuscripcionId = Preferences.Get("SuscripcionId", string.Empty)
					};

					_usuario = result;

					// A failed save still returns the user, who then stays signed in only until
					// the app restarts.
					try
					{
						var json = JsonConvert.SerializeObject(_usuario);
						_persistenciaService.GuardarArchivo(Filename, json);
					}
					catch (Exception)
					{
					}

					return result;
				}

				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
