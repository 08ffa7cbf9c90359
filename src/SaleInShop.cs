/*
 * Shows the active sale's discount and time left in the shop, refreshing both each time the object
 * is enabled. More than 24 hours left shows whole days; otherwise a coroutine rereads the end time
 * every second and shows H:MM:SS, or "End!" once the sale is over.
 */
using UnityEngine;
using Runner.PersonController;
using Runner.UI;
using System.Collections;
using System;


public class SaleInShop : MonoBehaviour
{
    public UILabel TimeLabel;
    public UILabel DiscontLabel;
   
   
    void OnEnable()
    {
      InitSale();
    }

    private void InitSale()
    {
        SaleManager.Share.UpdateActiveSale();
        var sale = Settings.activeSale.Sale;
        // The percentage string is shown as is, e.g. "30" becomes "-30%".
        DiscontLabel.text = "-" + sale.DiscountPercentage.ToString() + "%";
        var hoursLeft = (sale.EndTime - DateTime.Now).TotalHours;
        var day = (sale.EndTime - DateTime.Now).Days;
        if (hoursLeft > 24)
        {
            // E.g. 50 hours gives Days 2 and "2 days left"; 30 hours gives "1 day left".
            TimeLabel.text = day + (day > 1 ? " days " : " day ") +"left";
        }
        else
        {
            StartUpdateTimer();
        }
    }

    public void StartUpdateTimer()
    {
        StartCoroutine(UpdateTimer());
    }

    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            var timeLeft = Settings.activeSale.Sale.EndTime - System.DateTime.Now;
            TimeLabel.text = timeLeft > System.TimeSpan.Zero
                             ? string.Format("{0}:{1}:{2}",
                                             timeLeft.Hours,
                                             timeLeft.Minutes < 10 ? "0" + timeLeft.Minutes : timeLeft.Minutes.ToString (),
                                             timeLeft.Seconds < 10 ? "0" + timeLeft.Seconds : timeLeft.Seconds.ToString ())
                             : "End!";

            yield return new WaitForSeconds(1.0f);
        }
    }
}
