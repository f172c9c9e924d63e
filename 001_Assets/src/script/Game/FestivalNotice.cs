// The notice dialogs name the festival notice (FestivalManager.NoticeContext) FestivalNotice.
global using FestivalNotice = GameCommon.Data.FestivalShopNotice;
