/// <summary>
/// Lazily created singleton whose only state is a debug flag, false by default.
/// </summary>
public class ResManager
{
    private static ResManager m_Instance;

    public bool debug = false;

    public static ResManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new ResManager();
            }
            return m_Instance;
        }
    }
}
