/// UI 크기 조정 정보를 담기 위한 클래스
public class UiFitInfo
{
	//@{ 필드
		/// 크기 보정 방식 타입
		public UiFitModeType FitMode;
		/// 해상도가 낮은 경우 크기를 보정할 기준 가로 크기
		public int BaseWidth;
		/// 해상도가 낮은 경우 크기를 보정할 기준 세로 크기
		public int BaseHeight;
		/// 실제 보정 받는 가로 크기
		public int AffectedWidth;
		/// 실제 보정 받는 세로 크기
		public int AffectedHeight;
	//@}
}
