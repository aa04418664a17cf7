/// <summary>The story of a task, started by talking to its NPC.</summary>
public class TaskLuaStory : BattleLuaStory
{
    public TaskLuaStory(string storyName)
        : base(storyName)
    {
    }
}
