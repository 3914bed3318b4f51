/// <summary>
/// Something that can put on a new random look (a car's colours, a person's clothes).
/// </summary>
public interface RandomView
{
    void ChangeView();
}
