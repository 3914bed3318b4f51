/*
 * Purchase panel created by CarSell. It shows the price and, on Buy, takes the money and calls
 * back into its CarSell; createCount tracks how many panels exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarSellUI : MonoBehaviour
{
    public static int createCount = 0;
    public Text cost;
    private CarSell sell;

    void Awake()
    {
        // Each change to createCount is followed by hCursor.CheckState.
        createCount++;
        hCursor.CheckState();
        resume.MakeActive(false);
    }

    void OnDestroy()
    {
        createCount--;
        hCursor.CheckState();
    }

    public void Init(CarSell setSell, int setCost)
    {
        sell = setSell;
        costValue = setCost;
        cost.text = (setCost + string.Empty).SeparateByStep(3, " ", true) + " $";
    }

    public MenuButton resume;

    public void Resume()
    {
        sell.Resume();
    }

    public void Buy()
    {
        // If the balance is short, nothing happens and the panel stays open.
        if (Money.Count >= costValue)
        {
            Money.Minus(costValue, "Buy car: " + sell.file_name);
            sell.Buy();
        }
    }

    int costValue;
}
