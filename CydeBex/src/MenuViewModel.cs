/*
 * Drives the app's side menu. ReloadMenu builds the entries, each pairing a label, automation id
 * and icon with a lazily created command, and publishes them to MenuItems on the main thread. Most
 * commands hide the drawer and push a page through openPage; others open a web page, sign out, or
 * switch or add pools. Adding a pool is gated: a non-subscriber who already has a pool is sent to
 * the subscription page instead. The list reflects subscription state, automation access and pool
 * count only as of the last ReloadMenu call.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Linq;
using CydeBex.Pages;
using System;
using CydeBex.Services;
using PoolMath.Data;

namespace CydeBex
{
	public class MenuViewModel : BaseViewModel
	{
		ICommand addPoolCommand;
		ICommand calculatorCommand;
		ICommand summaryCommand;
		ICommand schoolCommand;
		ICommand settingsCommand;
		ICommand automationCommand;
		ICommand subscribeCommand;
		ICommand aboutCommand;
		ICommand backupDataCommand;
		ICommand bleachPriceCalculatorCommand;
		ICommand effectsOfAddingCommand;
		ICommand loginCommand;

		private const string ADD_POOL_TEXT = "+ Add New Pool";

		ICommand switchPoolCommand;

		/// <summary>
		/// Replaced wholesale by ReloadMenu, never edited item by item.
		/// </summary>
		public ObservableRangeCollection<OtherMenuItem> MenuItems { get; set; } = new ObservableRangeCollection<OtherMenuItem>();

		/// <summary>
		/// Building the menu here runs every command getter during construction.
		/// </summary>
		public MenuViewModel()
		{
			ReloadMenu();
		}

		public OtherMenuItem CurrentMenuItem { get; set; }

		public Thickness StatusBarPadding
		{
			get
			{
				// The top padding depends on the platform: 24 on Android, 22 on iOS and none
				// elsewhere.
				if (Device.RuntimePlatform == Device.Android)
					return new Thickness(0, 24, 0, 0);
				else if (Device.RuntimePlatform == Device.iOS)
					return new Thickness(0, 22, 00, 0);
				else
					return new Thickness(0, 0, 0, 0);
			}
		}

		public bool IsPro { get { return SubscriptionHelper.IsSubscribed; } }

		public string LoginText { get { return "Sign Out..."; } }

		public string SettingsMenuText { get { return "Settings"; } }

		public string BackupMenuText { get { return "Export / Import"; } }

		public string AddPoolMenuText { get { return "Setup New Pool"; } }

		public string BleachPriceCalculatorMenuText { get { return "Bleach $ Calculator"; } }

		public string AboutMenuText { get { return "About SOLMEVIK"; } }

		public string SubscribeMenuText { get { return "Upgrade to Premium"; } }

		public string EffectsOfAddingMenuText { get { return "Effects of Adding"; } }

		public string SchoolMenuText { get { return "Pool School"; } }

		/// <summary>
		/// Reads "Add Pool" for zero or one pool, or when DataClient or its pool list is null, and
		/// "Switch Pool" otherwise. This matches SwitchPoolCommand, which goes straight to adding a
		/// pool when there is one pool or none.
		/// </summary>
		public string SwitchPoolText => ((DataClient.Instance?.Pools?.Count ?? 0) <= 1 ? "Add Pool" : "Switch Pool");

		public Thickness UserInfoMargin { get { return Device.RuntimePlatform == Device.Android ? new Thickness(10, 44, 10, 4) : new Thickness(10, 20, 10, 4); } }

		public void ReloadMenu()
		{
			// lockMenu is static, so builds are serialized across all instances. The order of the
			// Add calls below is the order shown in the menu.
			lock (lockMenu)
			{
				var otherItems = new List<OtherMenuItem>();

				otherItems.Add(new OtherMenuItem(SchoolMenuText, "menuItemSchool", ImageSource.FromFile("menuschool.png"), SchoolCommand));
				otherItems.Add(new OtherMenuItem(EffectsOfAddingMenuText, "menuItemEffectsOf", ImageSource.FromFile("menueffects.png"), EffectsOfAddingCommand));
				otherItems.Add(new OtherMenuItem(BleachPriceCalculatorMenuText, "menuItemBleachPrice", ImageSource.FromFile("menucalculator.png"), BleachPriceCalculatorCommand));
				otherItems.Add(new OtherMenuItem("Summary", "menuItemSummary", ImageSource.FromFile("menucharts.png"), SummaryCommand));
				otherItems.Add(new OtherMenuItem(BackupMenuText, "menuItemBackup", ImageSource.FromFile("menubackup.png"), BackupDataCommand));
				otherItems.Add(new OtherMenuItem(AboutMenuText, "menuItemAbout", ImageSource.FromFile("menuabout.png"), AboutCommand));
				// The Subscribe entry appears only for non-subscribers, and Automation only when
				// AppSettings reports the user has it.
				if (SubscribeVisible)
					otherItems.Add(new OtherMenuItem(SubscribeMenuText, "menuItemSubscribe", ImageSource.FromFile("menupremium.png"), SubscribeCommand));
				if (SettingsVisible)
					otherItems.Add(new OtherMenuItem(SettingsMenuText, "menuItemSettings", ImageSource.FromFile("menusettings.png"), SettingsCommand));
				if (AppSettings.Instance.UserHasAutomation)
					otherItems.Add(new OtherMenuItem("Automation", "menuItemAutomation", ImageSource.FromFile("menusettings.png"), AutomationCommand));
				otherItems.Add(new OtherMenuItem(SwitchPoolText, "menuItemSwitchPool", ImageSource.FromFile("menuswitch.png"), SwitchPoolCommand));
				otherItems.Add(new OtherMenuItem(LoginText, "menuItemLogin", ImageSource.FromFile("menusignout.png"), LoginCommand));

				// ReplaceRange is posted to the main thread, so MenuItems may change after
				// ReloadMenu has already returned.
				Device.BeginInvokeOnMainThread(() =>
				{
					MenuItems.ReplaceRange(otherItems);
				});

				// Re-notified on every rebuild so bindings pick up a changed display name.
				NotifyPropertyChanged(nameof(HasUsername));
				NotifyPropertyChanged(nameof(Username));
			}
		}

		public bool HasUsername { get { return !string.IsNullOrWhiteSpace(AppSettings.Instance?.AuthDisplayName); } }

		public string Username { get { return AppSettings.Instance.AuthDisplayName ?? "Pool Math"; } }

		public ICommand AddPoolCommand
		{
			get
			{
				if (addPoolCommand == null)
				{
					addPoolCommand = new AsyncCommand(async () =>
					{
						// A non-subscriber with no pools may still create one; with one or more
						// pools they get SubscribePage instead.
						if (!IsPro && DataClient.Instance.Pools.Any())
						{
							await openPage(new SubscribePage());
						}
						else
						{
							await App.Instance.NavigateToModal(new PoolPage(true), true);
						}
					});
				}

				return addPoolCommand;
			}
		}

		private static readonly object lockMenu = new object();

		/// <summary>
		/// Holds either a Command or a Pool, depending on which constructor ran; the other stays
		/// null.
		/// </summary>
		public class OtherMenuItem
		{
			public OtherMenuItem(string name, string automationId, ImageSource img, ICommand command)
			{
				Name = name;
				Image = img;
				Command = command;
				AutomationId = automationId;
			}

			public OtherMenuItem(string name, string automationId, ImageSource img, Pool pool)
			{
				Name = name;
				Image = img;
				Pool = pool;
				AutomationId = automationId;
			}

			public string Name { get; set; }

			public string AutomationId { get; set; }

			public ImageSource Image { get; set; }

			public ICommand Command { get; set; }

			public Pool Pool { get; set; }
		}

		public ICommand CalculatorCommand
		{
			get
			{
				if (calculatorCommand == null)
				{
					calculatorCommand = new AsyncCommand(() => openPage(new CalculatorPage()));
				}

				return calculatorCommand;
			}
		}

		public ICommand SummaryCommand
		{
			get
			{
				if (summaryCommand == null)
				{
					summaryCommand = new AsyncCommand(() => openPage(new SummaryPage()));
				}

				return summaryCommand;
			}
		}

		public ICommand SchoolCommand
		{
			get
			{
				if (schoolCommand == null)
				{
					// Resolves the platform web navigation service on each run rather than caching
					// it.
					schoolCommand = new AsyncCommand(() => DependencyService.Get<IWebNavigationService>()?.Navigate("https://www.cydebex.example/blog/pool-school/"));
				}

				return schoolCommand;
			}
		}

		public bool SettingsVisible
		{
			get
			{
				return false;
			}
		}

		public ICommand SettingsCommand
		{
			get
			{
				if (settingsCommand == null)
				{
					settingsCommand = new AsyncCommand(() => openPage(new SettingsPage()));
				}

				return settingsCommand;
			}
		}

		public ICommand AutomationCommand
		{
			get
			{
				if (automationCommand == null)
				{
					automationCommand = new AsyncCommand(() => openPage(new AutomationControllerPage()));
				}

				return automationCommand;
			}
		}

		public bool SubscribeVisible
		{
			get { return !SubscriptionHelper.IsSubscribed; }
		}

		public ICommand SubscribeCommand
		{
			get
			{
				if (subscribeCommand == null)
				{
					subscribeCommand = new AsyncCommand(() => openPage(new SubscribePage()));
				}

				return subscribeCommand;
			}
		}

		public ICommand AboutCommand
		{
			get
			{
				if (aboutCommand == null)
				{
					aboutCommand = new AsyncCommand(() => openPage(new AboutPage(false)));
				}

				return aboutCommand;
			}
		}

		public ICommand BackupDataCommand
		{
			get
			{
				if (backupDataCommand == null)
				{
					backupDataCommand = new AsyncCommand(() => openPage(new BackupPage()));
				}

				return backupDataCommand;
			}
		}

		public ICommand BleachPriceCalculatorCommand
		{
			get
			{
				if (bleachPriceCalculatorCommand == null)
				{
					bleachPriceCalculatorCommand = new AsyncCommand(() => openPage(new BleachPricePage()));
				}

				return bleachPriceCalculatorCommand;
			}
		}

		public ICommand EffectsOfAddingCommand
		{
			get
			{
				if (effectsOfAddingCommand == null)
				{
					effectsOfAddingCommand = new AsyncCommand(() => openPage(new EffectsOfAddingPage()));
				}

				return effectsOfAddingCommand;
			}
		}

		public ICommand LoginCommand
		{
			get
			{
				if (loginCommand == null)
				{
					loginCommand = new AsyncCommand(async () =>
					{
						// Only an authenticated user is asked to confirm, and answering No changes
						// nothing. LoginText is re-notified either way.
						if (AppSettings.Instance.IsAuthenticated())
						{
							if (await DialogService.DisplayAlert("Sign out?", "Are you sure you want to Sign Out?", "Yes", "No"))
							{
								HudService.ShowHud("Signing out...");
								await App.Instance.Logout();
								HudService.Dismiss();
							}
						}
						NotifyPropertyChanged(nameof(LoginText));
					});
				}

				return loginCommand;
			}
		}

		public ICommand SwitchPoolCommand
		{
			get
			{
				if (switchPoolCommand == null)
				{
					switchPoolCommand = new AsyncCommand(async () =>
					{
						// This is the same gate as AddPoolCommand: subscribers, or users with no
						// pools, get PoolPage, and everyone else gets SubscribePage.
						Func<Task> addPoolAction = () =>
						{
							return (IsPro || !DataClient.Instance.Pools.Any() ? App.Instance.NavigateToModal(new PoolPage(true), true) : openPage(new SubscribePage()));
						};

						var poolList = DataClient.Instance.Pools.Select(p => p.Name).OrderBy(p => p).ToList();

						// With zero or one pools there is nothing to switch to, so the add path
						// runs directly. For example, a non-subscriber with one pool lands on
						// SubscribePage.
						if (poolList.Count <= 1)
						{
							await addPoolAction();
							return;
						}

						var currentName = DataClient.Instance.CurrentPool?.Name;
						if (!string.IsNullOrEmpty(currentName))
						{
							// The current pool is dropped so the sheet lists only the others. If
							// names repeat, only one matching entry is removed.
							poolList.Remove(currentName);
						}

						// Appended after sorting, so the add entry always sits last.
						poolList.Add(ADD_POOL_TEXT);

						var selected = await DialogService.DisplayActionSheet("Switch Pool", "Cancel", null, poolList.ToArray());

						// A cancelled sheet yields null or empty, and nothing happens.
						if (!string.IsNullOrEmpty(selected))
						{
							if (selected.Equals(ADD_POOL_TEXT, StringComparison.Ordinal))
							{
								await addPoolAction();
							}
							else
							{
								var newPool = DataClient.Instance.Pools.FirstOrDefault(p => p.Name.Equals(selected, StringComparison.Ordinal));
								if (newPool != null)
								{
									// Compares references, so choosing the pool that is already
									// current does no switch.
									if (DataClient.Instance?.CurrentPool != newPool)
									{
										await App.Instance.SwitchPool(newPool, false);
									}
								}
							}
						}
					});
				}

				return switchPoolCommand;
			}
		}

		/// <summary>
		/// Hides the drawer before navigating, so the new page is not covered by it.
		/// </summary>
		private Task openPage(Page page)
		{
			App.Instance.HideDrawer();

			return App.Instance.NavigateTo(page, true);
		}
	}
}
