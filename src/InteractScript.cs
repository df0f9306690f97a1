/// <summary>
/// Declares one parameterless Interact method; implementers decide what calling it does.
/// </summary>
public interface InteractScript{
    void Interact();
}
