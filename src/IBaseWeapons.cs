/// <summary>
/// Contract exposing a settable thrown time, a return hook and a thrown-update hook.
/// </summary>
public interface IBaseWeapons {
    float ThrowedTime { get; set; }

    void ReturnBack();
    void Updatethrowed();
}
