/*
 * Serializes the balance values of every mission registered in MissionManager.sharedInstance into
 * the MissionsDataFileName file at the FileLoader path. The layout is a MissionList root holding
 * one Mission element per mission, each with an id attribute and nine child elements.
 * LoadMissionsValuesFromXML reads that same layout back, so element names and number formats must
 * stay in step with it. The shared manager must exist with missionAll filled, which its Start
 * does.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Runner.Missions
{
    public class MissionToXml : MonoBehaviour
    {
        /// <summary>
        /// Writes plain XML through XmlDocument.Save, not through CryptoProtect as
        /// CoroutineUpdateMissionXML does.
        /// </summary>
        public static void WriteMissionToXml()
        {
            XmlDocument mXmlDoc = new XmlDocument();
            var filePath = FileLoader.GetFullFilePath(MissionManager.MissionsDataFileName);

            FileLoader.CheckFilePathForWriting(filePath);

            // Creates an empty file when none exists; Close releases the handle so Save can open
            // the file afterwards.
            if (FileLoader.CheckFileForExisting(filePath) == false)
            {
                File.Create(filePath).Close();
            }

            XmlNode rootNode = mXmlDoc.CreateElement("MissionList");
            mXmlDoc.AppendChild(rootNode);

            string missionDescription;
            int missionEnableLevel;
            float missionCoefficient;
            int missionOffset;
            int missionMaxValue;
            int missionPriceSkipe;
            int missionPriceOffset;
            int missionMaxCoolDown;
            bool missionAutoRun;

            foreach (var item in MissionManager.sharedInstance.missionAll)
            {
                item.Value.GetMissionBalanceVariable(out missionDescription, out missionEnableLevel, out missionCoefficient, out missionOffset, out missionMaxValue, out missionPriceSkipe, out missionPriceOffset, out missionMaxCoolDown, out missionAutoRun);
                XmlElement mission = mXmlDoc.CreateElement("Mission");
                rootNode.AppendChild(mission);
                mission.SetAttribute("id", item.Value.GetMissionID());

                XmlElement desc = mXmlDoc.CreateElement("missionDescription");
                mission.AppendChild(desc);
                // Stored as text, so markup characters in a description are escaped.
                desc.InnerText = missionDescription.ToString();

                XmlElement missionLevel = mXmlDoc.CreateElement("missionEnableLevel");
                mission.AppendChild(missionLevel);
                missionLevel.InnerXml = missionEnableLevel.ToString();

                XmlElement coef = mXmlDoc.CreateElement("missionCoefficient");
                mission.AppendChild(coef);
                // The invariant culture keeps a dot as the decimal separator, matching the
                // invariant float.Parse on load.
                coef.InnerXml = missionCoefficient.ToString(CultureInfo.InvariantCulture);

                XmlElement offset = mXmlDoc.CreateElement("missionOffset");
                mission.AppendChild(offset);
                offset.InnerXml = missionOffset.ToString();

                XmlElement maxValue = mXmlDoc.CreateElement("missionMaxValue");
                mission.AppendChild(maxValue);
                maxValue.InnerXml = missionMaxValue.ToString();

                XmlElement missionSkipPrice = mXmlDoc.CreateElement("missionSkipPrice");
                mission.AppendChild(missionSkipPrice);
                missionSkipPrice.InnerXml = missionPriceSkipe.ToString();

                XmlElement missionOffsetPrice = mXmlDoc.CreateElement("missionOffsetPrice");
                mission.AppendChild(missionOffsetPrice);
                missionOffsetPrice.InnerXml = missionPriceOffset.ToString();

                XmlElement missionCoolDownValue = mXmlDoc.CreateElement("missionCoolDownValue");
                mission.AppendChild(missionCoolDownValue);
                missionCoolDownValue.InnerXml = missionMaxCoolDown.ToString();

                XmlElement missionRunState = mXmlDoc.CreateElement("missionAutoRun");
                mission.AppendChild(missionRunState);
                // The reader treats only 0 as false, so writing 1 or 0 round-trips the flag.
                missionRunState.InnerXml = (missionAutoRun ? "1" : "0") ;

            }

            // Очищаем запись в xml, записываем новые значения
            mXmlDoc.Save(filePath);
        }
    }

}
