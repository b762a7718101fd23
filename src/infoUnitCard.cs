/*
 * Floats an info card beside a chosen unit, showing its name, its type and rows of life, shield
 * and fire markers. SetupCard binds the unit, feeds typewriter text and fades the card in.
 * ClearCard fades it out and deactivates it once the fade completes. While the card is active,
 * Update pins it to the unit's screen position and compares the unit's rounded stats with cached
 * values. It rebuilds a marker row only when that row's pair of numbers changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InfoUnitCard : MonoBehaviour
{

    /// <summary>
    /// Both fields are overwritten by SetupCard, which expects the object to carry a Unit
    /// component.
    /// </summary>
    [SerializeField] GameObject unitObj;
    [SerializeField] Unit unit;

    [SerializeField] Text textName;
    [SerializeField] Text textType;

    [SerializeField] GameObject lifeContainer;
    [SerializeField] GameObject lifePointMarker;

    [SerializeField] GameObject shieldsContainer;
    [SerializeField] GameObject shieldsPointMarker;

    [SerializeField] GameObject fireContainer;
    [SerializeField] GameObject firePointMarker;


    /// <summary>
    /// Cached values from the last rebuild. They start at 0, so a unit whose rounded stats are all
    /// 0 never triggers a rebuild.
    /// </summary>
    int totalLifePoints = 0;
    int currentLifePoints = 0;

    int baseShieldPoints = 0;
    int currentShieldPoints = 0;

    int baseFirePoints = 0;
    int currentFirePoints = 0;

    bool isActive = false;


    public void SetupCard(GameObject g)
    {
        unitObj = g;
        unit = unitObj.GetComponent<Unit>();

        // The text is emptied and the target string is handed to UITypeWriter, which fills the
        // Text in itself.
        textName.text = "";
        textName.GetComponent<UITypeWriter>().InputText = unit.UnitName;
        // Enemy names are tinted red, neutral names violet and player names white. Any other
        // faction keeps the previous color.
        if (unit.unitDatas.unitFaction == Unit.UnitFaction.enemy) textName.color = new Color(1, 0.419f, 0.419f, 1);
        if (unit.unitDatas.unitFaction == Unit.UnitFaction.neutral) textName.color = new Color(0.505f, 0.419f, 1, 1);
        if (unit.unitDatas.unitFaction == Unit.UnitFaction.player) textName.color = Color.white;

        textType.text = "";
        switch (unit.unitDatas.unitType)
        {
            case Unit.UnitType.sentry:
                textType.GetComponent<UITypeWriter>().InputText = "sentry";
                break;
            case Unit.UnitType.errand:
                textType.GetComponent<UITypeWriter>().InputText = "errand";
                break;
            default:
                textType.GetComponent<UITypeWriter>().InputText = "no data";
                break;
        }

        // The object is activated before the fade so the tween and Update run. The earlier fade is
        // killed so a pending ClearCard callback can't disable the card again.
        gameObject.SetActive(true);
        isActive = true;

        faderTween.Kill();
        faderTween = gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetEase(Ease.OutCubic);
    }


    Tween faderTween;
    public void ClearCard()
    {
        faderTween.Kill();
        // isActive stays true until the 0.2 s fade ends, so the card keeps following the unit
        // while it fades out.
        faderTween = gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetEase(Ease.OutCubic).OnComplete(DisableInfoUnitCard);
    }

    void DisableInfoUnitCard()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (isActive)
        {
            // Offsets the card up-left of the unit's screen point, scaled to the canvas. For
            // example, with a scaleFactor of 2 the offset is (-140, 140) pixels.
            gameObject.GetComponent<RectTransform>().position = Camera.main.WorldToScreenPoint(unitObj.transform.position)
                + new Vector3(-70 * CanvasManager.Can.GetComponent<CanvasScaler>().scaleFactor,
                              70 * CanvasManager.Can.GetComponent<CanvasScaler>().scaleFactor, 0);


            // Life uses LifePoints as the total and LifePoints minus Wounds as the remainder. For
            // example, 5 and 2 give a row of 5 markers with 3 steady.
            if (totalLifePoints != Mathf.RoundToInt(unit.LifePoints) || currentLifePoints != Mathf.RoundToInt(unit.LifePoints - unit.Wounds)) UpdateLifeDisplay(Mathf.RoundToInt(unit.LifePoints), Mathf.RoundToInt(unit.LifePoints - unit.Wounds));
            if (baseShieldPoints != Mathf.RoundToInt(unit.DefenseStrengthBase) || currentShieldPoints != Mathf.RoundToInt(unit.DefenseStrength)) UpdateShieldsDisplay(Mathf.RoundToInt(unit.DefenseStrengthBase), Mathf.RoundToInt(unit.DefenseStrength));
            if (baseFirePoints != Mathf.RoundToInt(unit.AttackStrengthBase) || currentFirePoints != Mathf.RoundToInt(unit.AttackStrength)) UpdateFireDisplay(Mathf.RoundToInt(unit.AttackStrengthBase), Mathf.RoundToInt(unit.AttackStrength));
        }

    }




    /// <summary>
    /// Grows or trims the row to exactly t markers, removing from the end. Markers at index c and
    /// beyond blink; the others are steady.
    /// </summary>
    void UpdateLifeDisplay(int t, int c)
    {
        totalLifePoints = t;
        currentLifePoints = c;

        if (lifeContainer.transform.childCount < totalLifePoints)
        {
            int start = lifeContainer.transform.childCount;
            for (int i = 0; i < totalLifePoints - start; i++)
            {
                GameObject g = Instantiate(lifePointMarker);
                g.transform.SetParent(lifeContainer.transform, false);
            }
        }
        else if (lifeContainer.transform.childCount > totalLifePoints)
        {
            // Children are removed from the last index down, so the markers that remain are always
            // the first ones the loop below reads.
            for (int i = lifeContainer.transform.childCount; i > totalLifePoints; i--)
            {
                Destroy(lifeContainer.transform.GetChild(i - 1).gameObject);
            }
        }

        for (int i = 0; i < totalLifePoints; i++)
        {
            if (i < currentLifePoints)
            {
                lifeContainer.transform.GetChild(i).gameObject.GetComponent<LifePointMarker>().StopBlinkAlert(false);
            }
            else
            {
                lifeContainer.transform.GetChild(i).gameObject.GetComponent<LifePointMarker>().StartBlinkAlert();
            }
        }
    }



    /// <summary>
    /// The row length follows the current value c. The first t markers are grey and any beyond the
    /// base are teal; for example, base 2 with current 4 gives 2 grey and 2 teal.
    /// </summary>
    public void UpdateShieldsDisplay(int t, int c)
    {
        baseShieldPoints = t;
        currentShieldPoints = c;

        if (shieldsContainer.transform.childCount < currentShieldPoints)
        {
            int start = shieldsContainer.transform.childCount;
            for (int i = 0; i < currentShieldPoints - start; i++)
            {
                GameObject g = Instantiate(shieldsPointMarker);
                g.transform.SetParent(shieldsContainer.transform, false);
            }
        }
        else if (shieldsContainer.transform.childCount > currentShieldPoints)
        {
            for (int i = shieldsContainer.transform.childCount; i > currentShieldPoints; i--)
            {
                Destroy(shieldsContainer.transform.GetChild(i - 1).gameObject);
            }
        }

        for (int i = 0; i < currentShieldPoints; i++)
        {
            if (i < baseShieldPoints)
            {
                shieldsContainer.transform.GetChild(i).gameObject.GetComponent<Image>().color = new Color32(223, 222, 218, 255);
            }
            else
            {
                shieldsContainer.transform.GetChild(i).gameObject.GetComponent<Image>().color = new Color32(80, 227, 194, 255);
            }
        }
    }




    /// <summary>
    /// Only the count is adjusted here: the row ends up with one marker per current fire point.
    /// </summary>
    public void UpdateFireDisplay(int t, int c)
    {
        baseFirePoints = t;
        currentFirePoints = c;

        if (fireContainer.transform.childCount < currentFirePoints)
        {
            int start = fireContainer.transform.childCount;
            for (int i = 0; i < currentFirePoints - start; i++)
            {
                GameObject g = Instantiate(firePointMarker);
                g.transform.SetParent(fireContainer.transform, false);
            }
        }
        else if (fireContainer.transform.childCount > currentFirePoints)
        {
            for (int i = fireContainer.transform.childCount; i > currentFirePoints; i--)
            {
                Destroy(fireContainer.transform.GetChild(i - 1).gameObject);
            }
        }
    }
}
