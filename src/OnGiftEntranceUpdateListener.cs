/*
 * Callbacks that check a gift entrance interval against a time and refresh its display.
 */
using System;


public interface OnGiftEntranceUpdateListener
{
	bool CheckUpdateGiftEntranceInterval(DateTime time);
	
	void OnUpdateGiftEntrance(bool next);
	
	void OnUpdateTimeText();
}
