namespace FenroVik.ScriptBox.SBapi
{
 /// <summary>
 /// Names of the files Core loads at start-up through FileIoInternal.LoadXmlFile.
 /// </summary>
 public static class CacheScriptBoxFile
 {
  public const string TriggerFile = "Trigger.xml";
  public const string ScriptFile = "Script.xml";
  public const string ScheduleFile = "Schedule.xml";
 }
}
