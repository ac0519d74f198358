/// <summary>
/// Holds a task's title, reward and numeric state, with no logic.
/// </summary>
public class TaskInfo
{
    public string taskTitle;
    public int reward;
    public int taskState;
}
