/*
 * Holds a duration split into hours, minutes, seconds, tenths, hundredths and thousandths, and
 * converts between that form and a float count of seconds.
 */
using UnityEngine; 

public class NoUtilTime  {

	public int mHours;
	public int mMinutes;
	public int mSeconds;
	public int mTenths;
	public int mHundreths;
	public int mThousanths;
	
	public NoUtilTime(int inHours, int inMinutes, int inSeconds, int inTenths, int inHundreths , int inThousanths)	
	{
		mHours = inHours;
		mMinutes = inMinutes;
		mSeconds = inSeconds;
		mTenths = inTenths;
		mHundreths = inHundreths;
		mThousanths = inThousanths;	
	}
	
	public static float GetFloat(NoUtilTime inTime)
	{
		// Sums each unit scaled to seconds; 1 hour, 2 minutes, 5 seconds and 3 tenths give about
		// 3725.3.
		return 0.0f+inTime.mHours*3600+inTime.mMinutes*60+inTime.mSeconds+inTime.mTenths*0.1f+inTime.mHundreths*0.01f+inTime.mThousanths*0.001f;
		
	}
	
	public static NoUtilTime GetTime(float  inSeconds)
	{
		NoUtilTime lTime = new NoUtilTime(0,0,0,0,0,0);
		// Peels off units from largest to smallest, truncating each with an int cast and
		// subtracting it before the next. For example, 3725 gives 1 hour, leaving 125, then 2
		// minutes, leaving 5 seconds.
		lTime.mHours = (int)(inSeconds/3600);
		inSeconds-= lTime.mHours*3600;
		lTime.mMinutes = (int)(inSeconds/60);
		inSeconds -= lTime.mMinutes*60;
		lTime.mSeconds = (int)(inSeconds);
		inSeconds -= lTime.mSeconds;
		lTime.mTenths = (int)(inSeconds/0.1f);
		inSeconds -= lTime.mTenths*0.1f;
		lTime.mHundreths = (int)(inSeconds/0.01f);
		inSeconds -= lTime.mHundreths*0.01f;
		lTime.mThousanths = (int)(inSeconds/0.001f);
		inSeconds -= lTime.mHundreths*0.001f;
		return lTime;
	}
	
	public static void Log(NoUtilTime inTime)
	{
		// Each field goes to NoDebug.Log as a separate labelled string.
		NoDebug.Log("H:"+inTime.mHours , "M:"+inTime.mMinutes,"S:"+inTime.mSeconds , "T:"+inTime.mTenths , "H:"+inTime.mHundreths , "T:"+inTime.mThousanths);
	}
}
