using UnityEngine;

public static class ConsoleProDebug
{
    // Clears the ConsolePro log window.
    public static void Clear()
    {
        Debug.Log("CPAPI:{\"cmd\":\"Clear\"}");
    }

    // Logs inLog to the ConsolePro popup window under the filter named inFilterName.
    public static void LogToFilter(string inLog, string inFilterName)
    {
        Debug.Log(inLog + "\n" + "CPAPI:{\"cmd\":\"Filter\" " + "\"name\":\"" + inFilterName + "\"}");
    }

    // Watches a variable of the name inName.
    public static void Watch(string inName, string inValue)
    {
        Debug.Log(inName + " : " + inValue + "\n" + "CPAPI:{\"cmd\":\"Watch\" " + "\"name\":\"" + inName + "\"}");
    }
}
