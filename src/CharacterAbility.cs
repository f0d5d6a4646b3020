/*
 * Looks up the "test" reference set on this object and instantiates its first game object under
 * its first transform. It then sets the item collect manager's enemy check to enable.
 */
using UnityEngine;

public class CharacterAbility : MonoBehaviour
{
    private GameObject _go;
    private Transform _tr;

    public virtual void EnableCharacterAbility(bool enable = true)
    {
        ObjectReferencer.ReferenceDataSet _refData = this.GetComponent<ObjectReferencer>().referenceDictionary["test"];
        _go = _refData.gameObjects[0];
        _tr = _refData.transforms[0];

        Instantiate(_go, _tr);

        this.GetComponent<Assets.IntenseTPS.Scripts.Controllers.Humanoid.Player.ItemCollectManager>().enableCheckEnemy = enable;
    }
}
