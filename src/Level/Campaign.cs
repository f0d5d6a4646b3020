/*
 * Holds the data for one campaign as a ScriptableObject asset created from the editor menu. It
 * stores an image, a name and description in two languages, an id, a string code, and the missions
 * and characters the campaign contains. CampaignName and CampaignDescribe return the E or C text
 * according to GameManager.english, so both variants need filling.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.IntenseTPS.Scripts.Common;


namespace Assets.IntenseTPS.Scripts.Level
{
    [CreateAssetMenu(fileName = "Campaign", menuName = "ScriptableObjects/Campaign", order = 1)]
    public class Campaign : ScriptableObjectCommon
    {
        [SerializeField]
        public Sprite campaignImage;


        [SerializeField]
        public string campaignNameE;
        [SerializeField]
        public string campaignNameC;
        [SerializeField]
        public string CampaignName
        {
            // Reads GameManager.english on every access, so switching language changes the
            // returned name without touching the asset.
            get { if (GameManager.english) return campaignNameE; else return campaignNameC; }
        }
        [SerializeField]
        public string campaignDescribeE;
        [SerializeField]
        public string campaignDescribeC;
        public string CampaignDescribe
        {
            get { if (GameManager.english) return campaignDescribeE; else return campaignDescribeC; }
        }

        [SerializeField]
        public int campaignId;

        [SerializeField]
        public string newGameEnrtanCode;


        [SerializeField]
        public List<Mission> missions;

        [SerializeField]
        public List<Character> Characters;


    }
    

}
