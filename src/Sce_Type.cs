// map: the kinds of scene the ScenePlayer plays; written with the campaign map.
public enum Sce_Type
{
}
