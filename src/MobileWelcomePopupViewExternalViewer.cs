/*
 * Welcome popup for the mobile build. A click on an example shows the loading screen and picks a
 * fixed identifier for that example number. It then requests that project's models, starts the
 * viewer for the identifier once they are downloaded, starts the return-button coroutine and
 * destroys the popup.
 */
using UnityEngine;

public class MobileWelcomePopupViewExternalViewer : MonoBehaviour
{
    public void OnClickExamplePlayer(int exampleNumber)
    {
        AbstractView.AbstractInstance.ShowLoadingScreen("");

        string idToUse = "";

        // Only the numbers 1 to 5 are mapped; any other number keeps the initial value.
        switch (exampleNumber){
            case 1:
                idToUse = "208e0e1104de4f03ba999cf47470cfa8c59dd04e439a4";
                break;
            case 2:
                idToUse = "fc2255cd5e4c6f1cdd92b5d352a424d3559e4afe1c164";
                break;
            case 3:
                idToUse = "8cb3200bf216dc8e84ca3cedd118158c259f156f8b105";
                break;
            case 4:
                idToUse = "TEVUOW0xMTZGRkdHcTUwdEZVT3A0Kzg5NWl2dEhyL2kzeU5WRE1HWmZWSDU2M2NNN3VENXZBPT0=";
                break;
            case 5:
                idToUse = "269c03701133132be32598cb454ddf3635cee7c0634b8";
                break;
        }

        // The viewer starts only inside the download completion callback, while the popup is
        // destroyed right away without waiting for it.
        LocalProjectsManager.Instance.DownloadModelsForId(idToUse, () => { 
            ControlerExternalViewer.Instance.StartExternalViewerForId(idToUse); });

        ControlerExternalViewer.Instance.LaunchCoroutineShowReturnButton();

        DestroyGameObject();
    }

    public void DestroyGameObject()
    {
        Destroy(gameObject);
    }
}
