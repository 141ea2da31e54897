/*
 * Gives each stored model an id, a timestamp read from the "_ts" epoch field and a deleted flag,
 * with equality by id, and tracks whether chosen properties changed. A subclass lists property
 * names in DirtyStateTrackableProperties; CaptureDirtyState snapshots their values and GetIsDirty
 * compares the live values against that snapshot. Capture must come first, or GetIsDirty returns
 * true whenever the list is non-empty.
 */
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
		/// Equality needs non-empty, identical ids on both sides, so a model without an id equals
		/// nothing, not even itself.
		/// </summary>
		public override bool Equals(object obj)
		{
			BaseModel other = obj as BaseModel;
			if (other == null || string.IsNullOrEmpty(other.Id) || string.IsNullOrEmpty(Id))
				return false;

			return Id.Equals(other.Id);
		}

		public override int GetHashCode()
		{
			return Id?.GetHashCode() ?? 0;
		}

		#region dirty state; left here instead of in extensions due to the reflection PropertyInfo.GetValue invocation cost

		/// <summary>
		/// Maps each tracked property name to the value it had at the last capture.
		/// </summary>
		[JsonIgnore]
		private Dictionary<string, object> dirtyState = new Dictionary<string, object>();

		[JsonIgnore]
		public virtual string[] DirtyStateTrackableProperties { get; } = new string[] { };

		/// <summary>
		/// Each listed name must be a public property of the runtime type, since it is found by
		/// reflection on GetType().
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

				if(!dirtyState.ContainsKey(s))
				{
					return true;
				}

				object current = pi.GetValue(this);
				object captured = dirtyState[s];
				// A null on one side only counts as a change.
				if(current == null && captured != null || current != null && captured == null)
				{
					return true;
				}
				else if(current != null && captured != null) {
					if(current is Double)
					{
						Double currentDouble = (Double)current;
						if(captured is Double) 
						{
							Double capturedDouble = (Double)captured;
							// Doubles are compared with a 0.01 tolerance through
							// DoubleExtensions.IsNearlyEqual instead of exact equality.
							if (DoubleExtensions.IsNearlyEqual(capturedDouble, currentDouble, 0.01))
							{
								continue;
							}
							else
							{
								return true;
							}
						}
					}

					if(current is DateTime)
					{
						DateTime currentTime = (DateTime)current;
						if(captured is DateTime)
						{
							DateTime capturedTime = (DateTime)captured;
							// Times under one minute apart match: 10:00:00 against 10:00:59 is
							// clean, against 10:01:00 it is dirty.
							var minutesApart = Math.Abs(((currentTime) - capturedTime).TotalMinutes);
							if(minutesApart < 1) // minute precision
							{
								continue;
							} 
							else
							{
								return true;
							}
						}
					}

					// Other types, and a double or DateTime paired with a value of another type,
					// fall through to plain Equals.
					if(!captured.Equals(current))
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
