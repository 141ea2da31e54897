using System;
using System.Reflection;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PoolMath.Data
{
	public abstract class BaseModel
	{
		[JsonProperty("id")]
		public string Id { get; set; }

		[JsonProperty("_ts")]
		[JsonConverter(typeof(UnixEpochDateTimeConverter))]
		public DateTime Timestamp { get; set; }

		[JsonProperty("deleted")]
		public bool Deleted { get; set; }

		/// <summary>
		/// Equality goes by Id alone. A model without an Id never equals anything, not even itself.
		/// </summary>
		public override bool Equals(object obj)
		{
			BaseModel tObj = obj as BaseModel;
			if (tObj == null || string.IsNullOrEmpty(tObj.Id) || string.IsNullOrEmpty(Id))
				return false;

			return Id.Equals(tObj.Id);
		}

		public override int GetHashCode()
		{
			return Id?.GetHashCode() ?? 0;
		}

		#region dirty state; left here instead of in extensions due to the reflection PropertyInfo.GetValue invocation cost

		[JsonIgnore]
		private Dictionary<string, object> dirtyState = new Dictionary<string, object>();

		/// <summary>
		/// Subclasses list public property names here. A name that is not a property makes
		/// GetProperty return null, and the next call throws.
		/// </summary>
		[JsonIgnore]
		public virtual string[] DirtyStateTrackableProperties { get; } = new string[] { };

		/// <summary>
		/// Snapshots the tracked values; GetIsDirty compares against this.
		/// </summary>
		public void CaptureDirtyState() 
		{
			dirtyState.Clear();

			Type targetType = this.GetType();
			foreach (string p in this.DirtyStateTrackableProperties)
			{
				object o = targetType.GetProperty(p).GetValue(this);
				dirtyState.Add(p, o);
			}
		}

		public bool GetIsDirty()
		{
			Type targetType = this.GetType();
			foreach(string s in DirtyStateTrackableProperties)
			{
				PropertyInfo pi = targetType.GetProperty(s);

				// A property missing from the snapshot counts as dirty, so a model is dirty before
				// its first capture.
				if(!dirtyState.ContainsKey(s))
				{
					return true;
				}

				object o = pi.GetValue(this);
				object y = dirtyState[s];
				if(o == null && y != null || o != null && y == null)
				{
					return true;
				}
				else if(o != null && y != null) {
					// Nullable doubles box as Double, so they also get the 0.01 tolerance check
					// rather than an exact match.
					if(o is Double)
					{
						Double z = (Double)o;
						if(y is Double) 
						{
							Double x = (Double)y;
							if (DoubleExtensions.IsNearlyEqual(x, z, 0.01))
							{
								continue;
							}
							else
							{
								return true;
							}
						}
					}

					if(o is DateTime)
					{
						DateTime q = (DateTime)o;
						if(y is DateTime)
						{
							DateTime w = (DateTime)y;
							// Times less than a minute apart count as unchanged: 10:00:00 against
							// 10:00:59 is not dirty.
							var q2w = Math.Abs(((q) - w).TotalMinutes);
							if(q2w < 1) // minute precision
							{
								continue;
							} 
							else
							{
								return true;
							}
						}
					}

					// Other values use Equals. A list changed in place is still the same reference
					// as its snapshot, so it never shows as dirty.
					if(!y.Equals(o))
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion
	}
}
