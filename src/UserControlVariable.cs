/*
 * Combines timed control inputs into one clamped float. Each push puts a ControlValue at the head
 * of a singly linked list and returns its id. Update advances every entry, removes expired ones
 * and folds the live ones into mCurrentValue according to VariableType, with OVERRIDE entries
 * taking precedence. With no entries the value falls back to base plus default, and each Update
 * clamps the result to the min–max range. GetValue and the implicit float conversion only read the
 * last computed value.
 */
using UnityEngine;

public class UserControlVariable {
	public enum ValueEaseType {
		IMMEDIATE = 0,
		QUICK = 1,
		SLOW = 2,
		IMMEDIATE_WITH_DECAY = 3,
		OVERRIDE = 4,
	}

	public enum VariableType {
		NEWEST = 0,
		OLDEST = 1,
		MAX = 2,
		MIN = 3,
		SUM = 4,
	}

	/// <summary>
	/// One timed input. mValue is its target and mCurrentValue is its eased value for the current
	/// frame.
	/// </summary>
	public class ControlValue {
		public float mValue;
		public float mCurrentValue;
		public float mTime;
		public float mDuration;
		public int mId;
		public ValueEaseType mEaseType;
		public ControlValue mNext;

		public ControlValue(int id, ValueEaseType easeType, float value, float duration) {
			mId = id;
			mTime = 0f;
			mEaseType = easeType;
			mDuration = duration;
			mValue = value;
			// Immediate types and overrides start at full value. The eased types start at 0 and are
			// shaped by Update.
			if (easeType == ValueEaseType.IMMEDIATE || easeType == ValueEaseType.IMMEDIATE_WITH_DECAY || easeType == ValueEaseType.OVERRIDE) {
				mCurrentValue = value;
			} else {
				mCurrentValue = 0f;
			}
		}

		/// <summary>
		/// Returns false once mTime reaches mDuration, and the caller then unlinks the entry, so a
		/// zero duration expires on the first Update. IMMEDIATE and OVERRIDE keep the value set in
		/// the constructor.
		/// </summary>
		public bool Update(float dTime) {
			// negative duration means the value never expires
			if (mDuration < 0f) {
				mCurrentValue = mValue;
				return true;
			}

			mTime += dTime;
			if (mTime >= mDuration) {
				return false;
			}

			if (mEaseType == ValueEaseType.IMMEDIATE_WITH_DECAY) {
				float t = mTime / mDuration;
				// Linear fade. Halfway through the duration the value is half of mValue.
				mCurrentValue = mValue - mValue * t;
			} else if (mEaseType == ValueEaseType.QUICK) {
				float t = mTime / mDuration;
				if (t < 0.2f) {
					// For a value of 1: at t = 0.1 it is 0.5, from 0.2 to 0.8 it is 1, and at t =
					// 0.9 it is back down to 0.5.
					mCurrentValue = t * 5f * mValue;
				} else if (t > 0.8f && t < 1f) {
					mCurrentValue = mValue - (t - 0.8f) * 5f * mValue;
				} else {
					mCurrentValue = mValue;
				}
			} else if (mEaseType == ValueEaseType.SLOW) {
				float t = mTime / mDuration;
				// Rises from 0 to the full value at mid-duration and back toward 0.
				mCurrentValue = Mathf.Sin(t * Mathf.PI) * mValue;
			}
			return true;
		}
	}

	private VariableType mType;
	private float mBaseValue;
	private float mDefaultValue;
	private float mCurrentValue;
	private float mMin;
	private float mMax;
	private ControlValue mControlValues;
	private UserControlVariable mNext;
	/// <summary>
	/// Ids only increase and are never reused, so popping an old id cannot remove a newer entry.
	/// </summary>
	private int mNextId;

	public UserControlVariable(VariableType type, float baseValue, float defaultValue, float min, float max) {
		mType = type;
		mBaseValue = baseValue;
		mDefaultValue = defaultValue;
		mCurrentValue = baseValue + defaultValue;
		mMin = min;
		mMax = max;
		mControlValues = null;
		mNextId = 0;
	}

	public static implicit operator float(UserControlVariable variable) {
		return variable.GetValue();
	}

	public float GetValue() {
		return mCurrentValue;
	}

	public float GetDefaultValue() {
		return mDefaultValue;
	}

	public void SetDefaultValue(float value) {
		mDefaultValue = value;
	}

	public float GetBaseValue() {
		return mBaseValue;
	}

	public void SetBaseValue(float value) {
		mBaseValue = value;
	}

	public int PushControlValue(ValueEaseType easeType, float value, float duration) {
		ControlValue controlValue = new ControlValue(mNextId++, easeType, value, duration);
		controlValue.mNext = mControlValues;
		mControlValues = controlValue;
		return controlValue.mId;
	}

	public int PushControlValue(float value, float duration) {
		return PushControlValue(ValueEaseType.IMMEDIATE, value, duration);
	}

	public int PushOverrideValue(float value, float duration) {
		return PushControlValue(ValueEaseType.OVERRIDE, value, duration);
	}

	/// <summary>
	/// Removes the first entry with the id; an unknown or already expired id does nothing.
	/// </summary>
	public void PopControlValue(int id) {
		ControlValue prev = mControlValues;
		ControlValue current = mControlValues;
		while (current != null) {
			if (current.mId != id) {
				prev = current;
				current = current.mNext;
			} else {
				if (prev == current) {
					mControlValues = current.mNext;
					current = prev = mControlValues;
				} else {
					prev.mNext = current.mNext;
					current = prev.mNext;
				}
				return;
			}
		}
	}

	public void Update(float dTime) {
		// These sentinels let any live value replace them on the first comparison.
		float overrideValue = -999999f;
		float minValue = 999999f;
		float maxValue = -999999f;
		float oldestValue = mDefaultValue;
		float sumValue = 0f;
		bool hasOverride = false;

		ControlValue prev = mControlValues;
		ControlValue current = mControlValues;
		while (current != null) {
			if (current.Update(dTime)) {
				if (current.mCurrentValue > maxValue) {
					maxValue = current.mCurrentValue;
				}
				if (current.mCurrentValue < minValue) {
					minValue = current.mCurrentValue;
				}
				if (current.mEaseType == ValueEaseType.OVERRIDE) {
					if (current.mCurrentValue > overrideValue) {
						overrideValue = current.mCurrentValue;
					}
					hasOverride = true;
				}
				// The list runs newest first, so after the loop this holds the oldest live entry.
				oldestValue = current.mCurrentValue;
				sumValue += current.mCurrentValue;
				prev = current;
				current = current.mNext;
			} else if (prev == current) {
				// expired value at the head of the list
				mControlValues = current.mNext;
				current = prev = mControlValues;
			} else {
				prev.mNext = current.mNext;
				current = prev.mNext;
			}
		}

		if (mControlValues != null) {
			if (hasOverride) {
				// Overrides ignore the base value; the largest live override wins.
				mCurrentValue = overrideValue;
			} else if (mType == VariableType.MAX) {
				// For example, base 1 with live values 0.5 and 2 gives 3, before clamping.
				mCurrentValue = mBaseValue + maxValue;
			} else if (mType == VariableType.MIN) {
				mCurrentValue = mBaseValue + minValue;
			} else if (mType == VariableType.NEWEST) {
				// After the loop the head is always a live entry, because expired heads were
				// unlinked.
				mCurrentValue = mBaseValue + mControlValues.mCurrentValue;
			} else if (mType == VariableType.OLDEST) {
				mCurrentValue = mBaseValue + oldestValue;
			} else if (mType == VariableType.SUM) {
				mCurrentValue = mBaseValue + sumValue;
			}
		} else {
			mCurrentValue = mBaseValue + mDefaultValue;
		}

		mCurrentValue = Mathf.Clamp(mCurrentValue, mMin, mMax);
	}
}
