public class ConditionItem<T>
{
	public ConditionItem(T type)
	{
		Type = type;
	}

	public float Value { get; private set; }
	public float ElapsedTime { get { return _timer.ElapsedTime; } }
	public float RemainTime { get { return _timer.RemainTime; } }
	public bool Active { get { return _forceActive || _timer.Active; } }

	public T Type { get; private set; }

	// 유효할 때 Value를 반환하고, 그렇지 않을 경우 defaultValue를 반환한다.
	public float GetValueOrDefault(float defaultValue)
	{
		return Active ? Value : defaultValue;
	}

	// 시간을 새로 설정한다.
	public void Set(float duration)
	{
		_timer.Start(duration);
	}

	// 더 긴 경우에만 시간을 연장한다.
	public void SetIfLongerThan(float duration)
	{
		if (duration > _timer.RemainTime)
		{
			_timer.Start(duration);
		}
	}

	// Value와 시간을 새로 설정한다.
	public void Set(float value, float duration)
	{
		Value = value;
		_timer.Start(duration);
	}

	// 강제로 활성 여부를 설정한다.
	public void SetForceActive(bool active)
	{
		_forceActive = active;
	}

	// Value값을 0으로 초기화하고 시간값과 강제 활성 여부 설정을 취소시킨다.
	public void Clear()
	{
		Value = 0f;
		_timer.Stop();
		_forceActive = false;
	}

	readonly ActiveTimer _timer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	bool _forceActive;
}
