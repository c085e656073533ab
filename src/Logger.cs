/*
 * A static gate over Debug.Log; messages print only while Log_Enabled is true.
 */
using UnityEngine;

public class Logger {

	private static string TAG = "Unity";
	public static bool Log_Enabled = true;

	private Logger ()
	{
	}

	public static void enableLog(bool log)
	{
		Log_Enabled = log;
	}

	public static void Log (string msg)
	{
		if (Log_Enabled)
			Debug.Log (msg);
	}

}
