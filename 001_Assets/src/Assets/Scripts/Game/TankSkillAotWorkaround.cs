using System.Collections.Generic;

public static class TankSkillAotWorkaround
{
	public static void TryAotWorkaround()
	{
		// IL2CPP에서 제네릭 클래스의 동적 생성구문의 ScriptMethod 참조가 불가능한 문제가 있어 이 메서드를 만들었습니다. (AOT 메서드 참조 불가 문제)
		// 아래에 형식을 바꾸어서 생성하는 코드를 넣어줘야 AOT 코드가 만들어지며 linker에 의한 잘림이 발생하지 않습니다.
		List<object> objs = new List<object>();
		objs.Add(new BulldozerTankSkill(null, null, 0));
		objs.Add(new ChargedAirWallTankSkill(null, null, 0));
		objs.Add(new HealTankSkill(null, null, 0));
		objs.Add(new InvincibleTankSkill(null, null, 0));
		objs.Add(new PiraticalTankSkill(null, null, 0));
	}
}
