/// <summary>
/// A treatment driven by its GamePlayFSM state.
/// </summary>
public interface IClearActor
{
    void Init();
    void Excute();
    void Exit();
}
