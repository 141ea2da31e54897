/*
 * Base view model for a modal screen that creates or edits one log entry of type TLog for a pool.
 * The constructor picks the pool and prepares the log to edit: a new instance, or the result of
 * ModelExtensions.DeepCopy on the passed log. It then fills in a missing pool id and records the
 * dirty baseline last. SaveCommand runs the overridable BeforeSave check, saves through DataClient
 * and closes the modal, while CancelCommand asks before discarding edits. Both commands run
 * Callback after closing only when the screen was opened from a shortcut.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using PoolMath;
using PoolMath.Data;

namespace CydeBex
{
	public abstract class BaseLogViewModel<TLog> : BaseViewModel where TLog : Log
	{
		#region Private Members

		private Pool pool = null;

		private TLog log;

		private ICommand saveCommand = null;
		private ICommand cancelCommand = null;

		#endregion Private Members

		#region Constructors

		public BaseLogViewModel(TLog log, bool fromShortcut = false, Action callback = null)
		{
			// Pool's setter falls back to DataClient's current pool when given null, so the stored
			// pool and the getter agree.
			Pool = DataClient.Instance?.CurrentPool;
			NotifyPropertyChanged(nameof(Pool));

			// A shortcut launch with no pools set up queues an alert and a modal close on the main
			// thread.
			if (fromShortcut && (Pools.Count() <= 0))
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					await DialogService.DisplayAlert("No Pools Found", "Please run the app normally to set up a Pool first!", "OK");
					await App.Instance.Navigation.PopModalAsync(false);

					Callback?.Invoke();
				});
			}

			this.IsEditing = (log != null);

			if (log == null)
			{
				this.Log = Activator.CreateInstance<TLog>();
				// A new ChemicalLog takes its unit from the first UnitsOfMeasurement entry
				// matching the pool's units; with no match or no pool the unit keeps its default.
				if (typeof(TLog) == typeof(ChemicalLog))
				{
					var unit = ChemicalTypes.UnitsOfMeasurement.FirstOrDefault(u => u.Unit == Pool?.Units);
					if ((unit != null) && (Log is ChemicalLog chemLog))
					{
						chemLog.Unit = unit.Value;
					}
				}
			}
			else
			{
				this.Log = ModelExtensions.DeepCopy(log);
			}

			// Only an empty pool id is filled, so an edited log keeps the pool it already had.
			if (string.IsNullOrEmpty(this.Log.PoolId))
				this.Log.PoolId = this.Pool?.Id;

			// The baseline is taken after the defaults above, so they don't count as edits when
			// CancelCommand calls GetIsDirty.
			this.Log.CaptureDirtyState();

			this.FromShortcut = fromShortcut;
			this.Callback = callback;
		}

		#endregion Constructors

		#region Properties

		public Pool Pool
		{
			get { return pool ?? DataClient.Instance?.CurrentPool; }
			set
			{
				this.pool = value ?? DataClient.Instance?.CurrentPool;
				NotifyPropertyChanged(nameof(Pool));
			}
		}

		public ObservableRangeCollection<Pool> Pools
		{
			get => DataClient.Instance.Pools;
		}

		public bool IsEditing
		{
			get;
			set;
		}

		public TLog Log
		{
			get { return log; }
			set
			{
				this.log = value;

				NotifyPropertiesChanged
				(
					"Log"
				);
			}
		}

		public bool FromShortcut
		{
			get;
			set;
		}

		public Action Callback
		{
			get;
			set;
		}

		public bool ShowPools
		{
			// True only for a shortcut launch when two or more pools exist.
			get { return FromShortcut && (Pools.Count() > 1); }
		}

		#endregion Properties

		#region Commands

		public ICommand SaveCommand
		{
			get
			{
				if (saveCommand == null)
				{
					saveCommand = new AsyncCommand(async () =>
					{
						HudService.ShowHud(LocalizedStrings.Instance.Saving);

						try
						{
							var errors = BeforeSave(Log, Pool);
							// A non-empty message from BeforeSave blocks the save; the finally
							// block still dismisses the HUD on this early return.
							if (!string.IsNullOrEmpty(errors))
							{
								await DialogService.DisplayAlert("Oops!", errors, "OK");
								return;
							}

							// The pool id is rewritten from the current Pool at save time, and Log
							// is replaced by what SaveLog returns.
							this.Log.PoolId = Pool?.Id;
							this.Log = await DataClient.Instance.SaveLog(Pool, Log);
						}
						catch (Exception ex)
						{
							// On any failure the error is logged and the modal stays open.
							EventService.Log(ex, true);

							await DialogService.DisplayGenericNetworkErrorDialog();

							return;
						}
						finally
						{
							HudService.Dismiss();
						}

						await App.Instance.Navigation.PopModalAsync(!FromShortcut);

						if (FromShortcut && (Callback != null))
							Callback.Invoke();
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
					cancelCommand = new AsyncCommand(async () =>
					{
						// Confirmation is asked only when the log differs from the constructor's
						// baseline; declining keeps the screen open.
						if (this.Log.GetIsDirty())
						{
							if (!await DialogService.DisplayAlert(LocalizedStrings.Instance.DiscardChangesTitle,
								LocalizedStrings.Instance.DiscardChangesMessage,
								LocalizedStrings.Instance.Yes,
								LocalizedStrings.Instance.Cancel))
								return;
						}

						await App.Instance.Navigation.PopModalAsync(!FromShortcut);

						if (FromShortcut && (Callback != null))
							Callback.Invoke();
					});
				}

				return cancelCommand;
			}
		}

		#endregion Commands

		/// <summary>
		/// Subclasses return a message to block saving, or null or empty to allow it.
		/// </summary>
		public virtual string BeforeSave(TLog log, Pool pool)
		{
			return null;
		}
	}
}
