/*
 * Lets the user set a pool's postcode and resolve it to a weather location, then optionally saves
 * the pool and closes the modal page. Zip, LogWeather and WeatherLocationId write straight through
 * to the Pool passed in, so edits change that object before any save happens. FindLocationCommand
 * fills the postcode and coordinates from the device. SaveCommand sends them to the weather
 * lookup, lets the user choose among several matches, stores the chosen id and postcode, and may
 * persist the pool. CancelCommand only closes the page, leaving edits already written to Pool in
 * place.
 */
using System;
using System.Linq;
using System.Windows.Input;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
	public class LocationPickerViewModel : BaseViewModel
	{
		/// <summary>
		/// Set only by FindLocationCommand, after it sets the postcode; any change of the postcode
		/// clears them. They are passed with the postcode to the weather lookup.
		/// </summary>
		private double? latitude;
		private double? longitude;
		private ICommand saveCommand;
		private ICommand cancelCommand;
		private ICommand findLocationCommand;

		/// <summary>
		/// shouldSavePool decides whether SaveCommand persists the pool through DataClient once a
		/// location is chosen; when false, the caller gets only the in-memory changes to Pool.
		/// </summary>
		public LocationPickerViewModel(Pool pool, bool shouldSavePool)
		{
			Pool = pool;
			ShouldSavePool = shouldSavePool;
		}

		public Pool Pool { get; private set; }

		public bool ShouldSavePool { get; set; }

		public string Zip
		{
			get { return Pool.Zip; }
			set
			{
				Pool.Zip = value;
				// Clearing here means a hand-typed postcode is never looked up with a position
				// found for a different one.
				latitude = null;
				longitude = null;
				NotifyPropertyChanged(nameof(Zip));
			}
		}

		public bool LogWeather
		{
			get { return Pool.LogWeather; }
			set
			{
				Pool.LogWeather = value;
				NotifyPropertyChanged(nameof(LogWeather));
			}
		}

		public string WeatherLocationId
		{
			get { return Pool.WeatherLocationId; }
			set
			{
				Pool.WeatherLocationId = value;
				NotifyPropertyChanged(nameof(WeatherLocationId));
			}
		}

		public ICommand SaveCommand
		{
			get
			{
				// Built once on first read, so every binding gets the same command instance.
				if (saveCommand == null)
				{
					saveCommand = new AsyncCommand(async () =>
					{
						HudService.ShowHud(LocalizedStrings.Instance.Saving);

						try
						{
							// Weather logging simply follows whether a postcode is present; with
							// an empty postcode the lookup is skipped and the page just closes.
							LogWeather = !string.IsNullOrEmpty(Zip);
							if (!string.IsNullOrEmpty(Zip))
							{
								var locations = await DataClient.Instance.GetWeatherLocations(Zip, latitude, longitude);
								if (locations != null && locations.Any())
								{
									WeatherLocation selectedLocation = null;

									// One match is taken without asking. With two or more, the
									// user picks by name, and cancelling leaves selectedLocation
									// null, so nothing is stored or saved but the page still
									// closes.
									if (locations.Count() == 1)
									{
										selectedLocation = locations.FirstOrDefault();
									}
									else
									{
										var locationNames = locations.Select(l => l.Name);
										var selectedName = await DialogService.DisplayActionSheet("Which location is correct?", "Cancel", null, locationNames.ToArray());
										if (!string.IsNullOrEmpty(selectedName))
										{
											// If two locations share a name, the first one with
											// that name wins.
											selectedLocation = locations.FirstOrDefault(l => l.Name == selectedName);
										}
									}

									if (selectedLocation != null)
									{
										WeatherLocationId = selectedLocation.Id;
										// This goes through the Zip setter, which also nulls
										// latitude and longitude.
										Zip = selectedLocation.Zip;

										if (ShouldSavePool)
										{
											await DataClient.Instance.SavePool(Pool);
										}
									}
								}
							}

							// The HUD is dismissed here and again in the catch, so it is cleared
							// on both the success and failure paths.
							HudService.Dismiss();

							await App.Instance.Navigation.PopModalAsync(true);
						}
						catch (Exception ex)
						{
							// Any failure from the lookup, the choice dialog, the save or the
							// navigation lands here, and the page stays open.
							HudService.Dismiss();
							await DialogService.DisplayGenericNetworkErrorDialog();
						}
					});
				}
				return saveCommand;
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				if (cancelCommand == null)
				{
					cancelCommand = new AsyncCommand(async () => await App.Instance.Navigation.PopModalAsync(true));
				}
				return cancelCommand;
			}
		}

		public ICommand FindLocationCommand
		{
			get
			{
				if (findLocationCommand == null)
				{
					findLocationCommand = new AsyncCommand(async () =>
					{
						HudService.ShowHud("Locating...");
						try
						{
							Tuple<string, double, double> pos;
							try
							{
								pos = await GeoService.GetCurrentZipAndPosition();
								// Zip must be set before the coordinates, because its setter nulls
								// them; reversing the order would lose the position.
								Zip = pos.Item1;
								this.latitude = pos.Item2;
								this.longitude = pos.Item3;
							}
							catch (Xamarin.Essentials.PermissionException ex)
							{
								await DialogService.DisplayAlert("No Location Permission", "Please enable this app's Location permissions in your device settings to use this feature!", "OK");
							}
							catch (Xamarin.Essentials.FeatureNotEnabledException ex)
							{
								await DialogService.DisplayAlert("Device Location Disabled", "Please enable Location services for this device to use this feature!", "OK");
							}
							catch (Xamarin.Essentials.FeatureNotSupportedException ex)
							{
								await DialogService.DisplayAlert("Device Location Unsupported", "Your device does not support this feature!", "OK");
							}
							catch (Exception ex)
							{
								EventService.LogException(ex, true);
								await DialogService.DisplayAlert("Location Failed", "Failed to find your location!", "OK");
							}
						}
						finally
						{
							// Runs whether the lookup succeeded or an alert was shown, so the HUD
							// never stays up.
							HudService.Dismiss();
						}
					});
				}
				return findLocationCommand;
			}
		}
	}
}
