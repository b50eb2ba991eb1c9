// Stand-in for the vendor SDK namespace PowersoftSDK.Entities.Components.Generic, which can't be had: only the members this project calls.
namespace PowersoftSDK.Entities.Components.Generic;

// A value of an entity as the user edits it and as the device last reported it.
public class EditableProperty<T>
{
    public EditableProperty(string name)
    {
        Name = name;
    }

    public string Name { get; }
    public T EditableState { get; set; }
    public T RemoteState { get; set; }
}
