/*
 * Lazily created singleton that holds the name of the last module entered and can log each entry.
 */
using UnityEngine;

// 记录当前进入的模块
public class ModuleManager
{
    private static ModuleManager m_Instance;

    /// <summary>
    /// Stays empty until the first EnterModule call.
    /// </summary>
    public string currentModule = string.Empty;

    public static ModuleManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ModuleManager();
            }
            return m_Instance;
        }
    }

    public void EnterModule(string moduleName, bool log = true)
    {
        currentModule = moduleName;
        // Pass log false to switch the module without console output.
        if (log)
        {
            Debug.Log("EnterModule: " + moduleName);
        }
    }
}
