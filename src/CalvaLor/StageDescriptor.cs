/*
 * A plain holder pairing a scene id with a scene name, with no checks on either.
 */
namespace CalvaLor
{
public class StageDescriptor
{
    public int SceneId { get; set; }
    public string SceneName { get; set; }
}
}
