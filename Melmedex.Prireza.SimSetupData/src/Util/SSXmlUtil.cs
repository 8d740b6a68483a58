using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.SIwave;
using Melmedex.Prireza.SimSetupData.Data.Nexxim;
using Melmedex.Prireza.PluginCoreDotNet.Util;

using Melmedex.Prireza.CoreDotNet.IO;

using Nexxim = Melmedex.Prireza.SimSetupData.Data.Nexxim;

namespace Melmedex.Prireza.SimSetupData.Util
{
	public class SSXmlUtil
	{
		/// <summary>
		/// kBlockName and kStringMapName name the block and the map entries written by the
		/// block-string helpers below.
		/// </summary>
		static String kBlockName = "block";
		static String kStringMapName = "StringMap";

		public static TSimSetupType GetSetupTypeFromXml(String xmlStr)
		{
			// kHFSS is returned for null or empty input, for a missing SimSetupInfo root, and
			// after a parse error.
			TSimSetupType setupType = TSimSetupType.kHFSS;
			if (xmlStr == null || xmlStr.Length == 0)
				return setupType;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupType = XMLNodeToSimSetupType(rootNode, "SimSetupType");
				}

				return setupType;
			}
			catch (Exception ex)
			{
				// Errors are reported to the desktop and not rethrown, so callers always get a
				// type back.
				NGDesktop.AddErrorMessage(ex, "While reading XML for Setup type");
				return setupType;
			}
		}
		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<HFSSSimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					// Name falls back to a fixed default, replacing any name already set. Position
					// keeps its current value when it is missing.
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "HFSS Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					// Sweeps are read before the solver settings because the adaptive reader takes
					// its default frequency from the first sweep.
					GetSweepDataListFromXml(rootNode, setupInfo.SweepDataList);
					GetHFSSSimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				// Failures are reported and not thrown. Fields assigned before the failure keep
				// their new values, so the setup may be partly updated.
				NGDesktop.AddErrorMessage(ex, "While reading XML for HFSS setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<PEMSimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "PlanarEM Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					GetSweepDataListFromXml(rootNode, setupInfo.SweepDataList);
					GetPEMSimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for PEM setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<SIWSimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "SIwave Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					GetSweepDataListFromXml(rootNode, setupInfo.SweepDataList);
					GetSIWSimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SIwave SYZ setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<SIWDCIRSimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "SIwave DCIR Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					// DCIR setups carry no sweep list, so only the settings are read.
					GetSIWDCIRSimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SIwave DCIR setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<SIWEMISimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "SIwave EMI Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					// EMI settings are three opaque strings, taken over as text.
					GetSIWEMISimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SIwave EMI setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<HFSSPISimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "HFSS PI Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					// PI setups read no sweep list.
					GetHFSSPISimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for HFSS PI setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<LNASimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "LNA Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					GetSweepDataListFromXml(rootNode, setupInfo.SweepDataList);
					GetLNASimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for LNA setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<TransientSimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "Transient Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					// Transient setups read no sweep list.
					GetTransientSimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for Transient setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<QEyeSimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "QuickEye Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					GetQEyeSimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for QuickEye setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<VEyeSimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "VerifEye Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					GetVEyeSimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for VerifEye setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<AMISimulationSettings> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "AMI Setup 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					GetAMISimulationSettingsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for AMI setup Info");
			}
		}

		public static void GetSetupInfoFromXml(String xmlStr, SimSetupInfo<BaseOptions> setupInfo)
		{
			if (xmlStr == null || xmlStr.Length == 0)
				return;

			try
			{
				System.Xml.XmlDocument inputXmlDoc = new System.Xml.XmlDocument();
				inputXmlDoc.LoadXml(xmlStr);

				System.Xml.XmlNode rootNode = inputXmlDoc.SelectSingleNode("SimSetupInfo");

				if (rootNode != null)
				{
					setupInfo.Name = XMLNodeToString(rootNode, "Name", "Analysis Option 1");
					setupInfo.Position = XMLNodeToInt(rootNode, "Position", setupInfo.Position);
					// Base options read only the name, position and ModifiedOptions.
					GetBaseOptionsFromXML(rootNode, setupInfo);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for base options Info");
			}
		}
		static private void GetHFSSSimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<HFSSSimulationSettings> setupInfo)
		{
			HFSSSimulationSettings settings = setupInfo.SimulationSettings;
			// With no settings object nothing is read, and name and position stay as the caller
			// set them.
			if (settings == null) return;

			try
			{
				// Each sub-reader has its own try, so a bad section is reported and the sections
				// after it are still read.
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.IsAutoSetup = XMLNodeToBool(simSettingsNode, "Auto", settings.IsAutoSetup);
					// A missing SolveSliderType resets the slider to kMedium rather than keeping
					// its current value.
					settings.SolveSliderType = XMLNodeToSolveSliderType(simSettingsNode, "SolveSliderType");

					GetInitialMeshSettingsFromXML(simSettingsNode, settings.InitialMeshSettings);
					GetDefeatureSettingsFromXML(simSettingsNode, settings.DefeatureSettings);
					GetViaSettingsFromXML(simSettingsNode, settings.ViaSettings);
					GetCurveApproxSettingsFromXML(simSettingsNode, settings.CurveApproxSettings);
					GetAdvancedMeshSettingsFromXML(simSettingsNode, settings.AdvancedMeshSettings);
					GetModellingSettingsFromXML(simSettingsNode, settings.ModellingSettings);
					GetHFSSAdaptiveSettingsFromXML(simSettingsNode, settings.AdaptiveSettings, setupInfo.SweepDataList);
					GetHFSSPortSettingsFromXML(simSettingsNode, settings.HFSSPortSettings);
					GetHFSSSolverSettingsFromXML(simSettingsNode, settings.HFSSSolverSettings);
					GetDCRSettingsFromXML(simSettingsNode, settings.DCRSettings);
					GetMeshOperationsFromXML(simSettingsNode, settings.MeshOperations);
					GetOutputVariablesFromXML(simSettingsNode, settings.OutputVariables);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for HFSSSimulationSettings");
			}
		}
		static private void GetPEMSimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<PEMSimulationSettings> setupInfo)
		{
			// Same pattern as the HFSS reader: null settings means nothing is read.
			PEMSimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					GetInitialMeshSettingsFromXML(simSettingsNode, settings.InitialMeshSettings);
					GetDefeatureSettingsFromXML(simSettingsNode, settings.DefeatureSettings);
					GetViaSettingsFromXML(simSettingsNode, settings.ViaSettings);
					GetCurveApproxSettingsFromXML(simSettingsNode, settings.CurveApproxSettings);
					GetAdvancedMeshSettingsFromXML(simSettingsNode, settings.AdvancedMeshSettings);
					GetModellingSettingsFromXML(simSettingsNode, settings.ModellingSettings);
					// PlanarEM uses the generic adaptive reader on the top-level AdaptiveSettings
					// element.
					GetAdaptiveSettingsFromXML(simSettingsNode, settings.AdaptiveSettings, setupInfo.SweepDataList);
					GetFixedMeshSettingsFromXML(simSettingsNode, settings.FixedMeshSettings);
					GetPEMSolverSettingsFromXML(simSettingsNode, settings.PEMSolverSettings);
					GetQualityRefineSettingsFromXML(simSettingsNode, settings.QualityRefineSettings);
					GetOutputVariablesFromXML(simSettingsNode, settings.OutputVariables);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for PEMSimulationSettings");
			}
		}
		static private void GetSIWSimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<SIWSimulationSettings> setupInfo)
		{
			SIWSimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					// SIwave and DCIR read the same four top-level fields and three sections. DCIR
					// adds its own section.
					settings.UseSISettings = XMLNodeToBool(simSettingsNode, "UseSISettings", settings.UseSISettings);
					settings.UseCustomSettings = XMLNodeToBool(simSettingsNode, "UseCustomSettings", settings.UseCustomSettings);
					settings.SISliderPos = XMLNodeToInt(simSettingsNode, "SISliderPos", settings.SISliderPos);
					settings.PISliderPos = XMLNodeToInt(simSettingsNode, "PISliderPos", settings.PISliderPos);

					GetSIWAdvancedSettingsFromXML(simSettingsNode, settings.AdvancedSettings);
					GetSIWDCSettingsFromXML(simSettingsNode, settings.DCSettings);
					GetSIWDCAdvancedSettingsFromXML(simSettingsNode, settings.DCAdvancedSettings);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SIWSimulationSettings");
			}

		}

		static private void GetSIWDCIRSimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<SIWDCIRSimulationSettings> setupInfo)
		{
			SIWDCIRSimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.UseSISettings = XMLNodeToBool(simSettingsNode, "UseSISettings", settings.UseSISettings);
					settings.UseCustomSettings = XMLNodeToBool(simSettingsNode, "UseCustomSettings", settings.UseCustomSettings);
					settings.SISliderPos = XMLNodeToInt(simSettingsNode, "SISliderPos", settings.SISliderPos);
					settings.PISliderPos = XMLNodeToInt(simSettingsNode, "PISliderPos", settings.PISliderPos);

					GetSIWAdvancedSettingsFromXML(simSettingsNode, settings.AdvancedSettings);
					GetSIWDCSettingsFromXML(simSettingsNode, settings.DCSettings);
					GetSIWDCAdvancedSettingsFromXML(simSettingsNode, settings.DCAdvancedSettings);
					GetSIWDCIRSettingsFromXML(simSettingsNode, settings.DCIRSettings);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SIWDCIRSimulationSettings");
			}

		}
		static private void GetSIWEMISimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<SIWEMISimulationSettings> setupInfo)
		{
			SIWEMISimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.RulesXml = XMLNodeToString(simSettingsNode, "RulesXml", settings.RulesXml);
					settings.TagsXml = XMLNodeToString(simSettingsNode, "TagsXml", settings.TagsXml);
					settings.Settings = XMLNodeToString(simSettingsNode, "Settings", settings.Settings);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SIWEMISimulationSettings");
			}

		}
		static private void GetHFSSPISimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<HFSSPISimulationSettings> setupInfo)
		{
			HFSSPISimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.Settings = XMLNodeToString(simSettingsNode, "Settings", settings.Settings);
					settings.PISliderPos = XMLNodeToInt(simSettingsNode, "PISliderPos", settings.PISliderPos);
					settings.ModelType = XMLNodeToInt(simSettingsNode, "ModelType", settings.ModelType);
					settings.MinPlaneAreaToMesh = XMLNodeToString(simSettingsNode, "MinPlaneAreaToMesh", settings.MinPlaneAreaToMesh);
					settings.MinVoidAreaToMesh = XMLNodeToString(simSettingsNode, "MinVoidAreaToMesh", settings.MinVoidAreaToMesh);
					settings.SnapLengthThreshold = XMLNodeToString(simSettingsNode, "SnapLengthThreshold", settings.SnapLengthThreshold);
					settings.IncludeEnhancedBondWireModeling = XMLNodeToBool(simSettingsNode, "IncludeEnhancedBondWireModeling", settings.IncludeEnhancedBondWireModeling);
					settings.SurfaceRoughnessModel = XMLNodeToString(simSettingsNode, "SurfaceRoughnessModel", settings.SurfaceRoughnessModel);
					settings.RMSSurfaceRoughness = XMLNodeToString(simSettingsNode, "RMSSurfaceRoughness", settings.RMSSurfaceRoughness);
					settings.PerformERC = XMLNodeToBool(simSettingsNode, "PerformERC", settings.PerformERC);
					settings.AutoSelectNetsForSimulation = XMLNodeToBool(simSettingsNode, "AutoSelectNetsForSimulation", settings.AutoSelectNetsForSimulation);
					settings.IgnoreDummyNetsForSelectedNets = XMLNodeToBool(simSettingsNode, "IgnoreDummyNetsForSelectedNets", settings.IgnoreDummyNetsForSelectedNets);
					String includeNets = "";
					includeNets = XMLNodeToString(simSettingsNode, "IncludeNets", includeNets);
					// The split on ';' drops empty pieces, so an empty IncludeNets gives an empty
					// list, as it was written.
					settings.IncludeNets = includeNets.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList<String>();
					settings.ImprovedLossModel = XMLNodeToString(simSettingsNode, "ImprovedLossModel", settings.ImprovedLossModel);
					settings.IgnoreSmallHoles = XMLNodeToInt(simSettingsNode, "IgnoreSmallHoles", settings.IgnoreSmallHoles);
					settings.IgnoreSmallHolesMinDiameter = XMLNodeToString(simSettingsNode, "IgnoreSmallHolesMinDiameter", settings.IgnoreSmallHolesMinDiameter);
					// The element names below drop the SignalNets prefix that the properties
					// carry.
					settings.SignalNetsErrorTolerance = XMLNodeToString(simSettingsNode, "ErrorTolerance", settings.SignalNetsErrorTolerance);
					settings.SignalNetsConductorModeling = XMLNodeToString(simSettingsNode, "ConductorModeling", settings.SignalNetsConductorModeling);
					settings.SignalNetsIncludeImprovedLossHandling = XMLNodeToBool(simSettingsNode, "IncludeImprovedLossHandling", settings.SignalNetsIncludeImprovedLossHandling);
					settings.SignalNetsIncludeImprovedDielectricFillRefinement = XMLNodeToBool(simSettingsNode, "IncludeImprovedDielectricFillRefinement", settings.SignalNetsIncludeImprovedDielectricFillRefinement);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for HFSSPISimulationSettings");
			}

		}
		static private void GetLNASimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<LNASimulationSettings> setupInfo)
		{
			LNASimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.GroupDelay = XMLNodeToBool(simSettingsNode, "GroupDelay", settings.GroupDelay);
					settings.Perturbation = XMLNodeToDouble(simSettingsNode, "Perturbation", settings.Perturbation);
					settings.Noise = XMLNodeToBool(simSettingsNode, "Noise", settings.Noise);
					settings.Skip_DC = XMLNodeToBool(simSettingsNode, "Skip_DC", settings.Skip_DC);
					settings.AdditionalOptions = XMLNodeToString(simSettingsNode, "AdditionalOptions", settings.AdditionalOptions);
					settings.BaseOptionName = XMLNodeToString(simSettingsNode, "BaseOptionName", settings.BaseOptionName);
					settings.FilterText = XMLNodeToString(simSettingsNode, "FilterText", settings.FilterText);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for LNASimulationSettings");
			}

		}
		static private void GetTransientSimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<TransientSimulationSettings> setupInfo)
		{
			TransientSimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					// TimeSteps are replaced only when at least one Data pair is read. An empty
					// TimeSteps element keeps the current steps.
					Dictionary<String, String> ts = XMLNodeToStringStringDictionary(simSettingsNode, "TimeSteps");
					if (ts.Count > 0)
					{
						settings.TimeSteps = ts;
					}
					settings.Accuracy = XMLNodeToString(simSettingsNode, "Accuracy", settings.Accuracy);
					settings.EnableTransientNoise = XMLNodeToBool(simSettingsNode, "EnableTransientNoise", settings.EnableTransientNoise);
					settings.NoiseFmax = XMLNodeToString(simSettingsNode, "NoiseFmax", settings.NoiseFmax);
					settings.NoiseFmin = XMLNodeToString(simSettingsNode, "NoiseFmin", settings.NoiseFmin);
					settings.NoiseTmin = XMLNodeToDouble(simSettingsNode, "NoiseTmin", settings.NoiseTmin);
					settings.NoiseScale = XMLNodeToDouble(simSettingsNode, "NoiseScale", settings.NoiseScale);
					settings.NoiseSeed = XMLNodeToInt(simSettingsNode, "NoiseSeed", settings.NoiseSeed);
					settings.EnableMultipleRuns = XMLNodeToBool(simSettingsNode, "EnableMultipleRuns", settings.EnableMultipleRuns);
					settings.MultipleRuns = XMLNodeToInt(simSettingsNode, "MultipleRuns", settings.MultipleRuns);
					settings.AdditionalOptions = XMLNodeToString(simSettingsNode, "AdditionalOptions", settings.AdditionalOptions);
					settings.BaseOptionName = XMLNodeToString(simSettingsNode, "BaseOptionName", settings.BaseOptionName);
					settings.FilterText = XMLNodeToString(simSettingsNode, "FilterText", settings.FilterText);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for TransientSimulationSettings");
			}

		}
		static private void GetQEyeSimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<QEyeSimulationSettings> setupInfo)
		{
			QEyeSimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.Delay = XMLNodeToString(simSettingsNode, "Delay", settings.Delay);
					settings.RunMissingStepResponses = XMLNodeToBool(simSettingsNode, "RunMissingStepResponses", settings.RunMissingStepResponses);
					settings.RepeatBitPattern = XMLNodeToString(simSettingsNode, "RepeatBitPattern", settings.RepeatBitPattern);
					settings.EyeProbeName = XMLNodeToString(simSettingsNode, "EyeProbeName", settings.EyeProbeName);
					// The element name UsePDResults has no underscores, unlike the property.
					settings.Use_PD_Results = XMLNodeToBool(simSettingsNode, "UsePDResults", settings.Use_PD_Results);
					settings.AdditionalOptions = XMLNodeToString(simSettingsNode, "AdditionalOptions", settings.AdditionalOptions);
					settings.BaseOptionName = XMLNodeToString(simSettingsNode, "BaseOptionName", settings.BaseOptionName);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for QEyeSimulationSettings");
			}

		}
		static private void GetVEyeSimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<VEyeSimulationSettings> setupInfo)
		{
			VEyeSimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.Delay = XMLNodeToString(simSettingsNode, "Delay", settings.Delay);
					settings.RunMissingStepResponses = XMLNodeToBool(simSettingsNode, "RunMissingStepResponses", settings.RunMissingStepResponses);
					settings.AdditionalOptions = XMLNodeToString(simSettingsNode, "AdditionalOptions", settings.AdditionalOptions);
					settings.BaseOptionName = XMLNodeToString(simSettingsNode, "BaseOptionName", settings.BaseOptionName);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for VEyeSimulationSettings");
			}

		}
		static private void GetAMISimulationSettingsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<AMISimulationSettings> setupInfo)
		{
			AMISimulationSettings settings = setupInfo.SimulationSettings;
			if (settings == null) return;

			try
			{
				System.Xml.XmlNode simSettingsNode = inputNode.SelectSingleNode("SimulationSettings");
				if (simSettingsNode != null)
				{
					settings.Enabled = XMLNodeToBool(simSettingsNode, "Enabled", settings.Enabled);
					settings.UseTimeStep = XMLNodeToBool(simSettingsNode, "UseTimeStep", settings.UseTimeStep);
					settings.TimeStep = XMLNodeToString(simSettingsNode, "TimeStep", settings.TimeStep);
					settings.RevToLegacy = XMLNodeToBool(simSettingsNode, "RevToLegacy", settings.RevToLegacy);
					settings.SamplesPerBit = XMLNodeToInt(simSettingsNode, "SamplesPerBit", settings.SamplesPerBit);
					settings.DataBlockSize = XMLNodeToDouble(simSettingsNode, "DataBlockSize", settings.DataBlockSize);
					settings.AdditionalOptions = XMLNodeToString(simSettingsNode, "AdditionalOptions", settings.AdditionalOptions);
					settings.BaseOptionName = XMLNodeToString(simSettingsNode, "BaseOptionName", settings.BaseOptionName);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for AMISimulationSettings");
			}

		}

		static private void GetBaseOptionsFromXML(System.Xml.XmlNode inputNode, SimSetupInfo<BaseOptions> setupInfo)
		{
			if (setupInfo.SimulationSettings == null) return;

			try
			{
				System.Xml.XmlNode baseOptNode = inputNode.SelectSingleNode("ModifiedOptions");
				if (baseOptNode != null)
				{
					List<Nexxim.OptionValue> optionValues = new List<Nexxim.OptionValue>();

					// Each child element is one option, named after it and holding its value, as
					// OptionValue.ToXML writes it.
					foreach (System.Xml.XmlNode node in baseOptNode.ChildNodes)
					{
						XMLNodeToOptionValueList(node.Name, node.InnerText, optionValues);
					}
					setupInfo.SimulationSettings.OptionValueList = optionValues;
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for base options");
			}
		}
		static private void GetInitialMeshSettingsFromXML(System.Xml.XmlNode inputNode, InitialMeshSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("InitialMeshSettings");
				if (subNode != null)
				{
					settings.LambdaRefine = XMLNodeToBool(subNode, "LambdaRefine", settings.LambdaRefine);
					settings.MeshSizefactor = XMLNodeToDouble(subNode, "MeshSizefactor", settings.MeshSizefactor);
					settings.UseDefaultLambda = XMLNodeToBool(subNode, "UseDefaultLambda", settings.UseDefaultLambda);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor InitialMeshSettings");
			}
		}
		static private void GetDefeatureSettingsFromXML(System.Xml.XmlNode inputNode, DefeatureSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("DefeatureSettings");
				if (subNode != null)
				{
					settings.UnionPolygons = XMLNodeToBool(subNode, "UnionPolygons", settings.UnionPolygons);
					settings.UseDefeature = XMLNodeToBool(subNode, "UseDefeature", settings.UseDefeature);
					settings.UseDefeatureAbsLength = XMLNodeToBool(subNode, "UseDefeatureAbsLength", settings.UseDefeatureAbsLength);
					settings.RemoveFloatingGeometry = XMLNodeToBool(subNode, "RemoveFloatingGeometry", settings.RemoveFloatingGeometry);
					settings.DefeatureAbsLength = XMLNodeToString(subNode, "DefeatureAbsLength", settings.DefeatureAbsLength);
					settings.DefeatureRatio = XMLNodeToDouble(subNode, "DefeatureRatio", settings.DefeatureRatio);
					settings.SmallVoidArea = XMLNodeToDouble(subNode, "SmallVoidArea", settings.SmallVoidArea);
					settings.HealingOption = XMLNodeToInt(subNode, "HealingOption", settings.HealingOption);
					settings.ModelType = XMLNodeToInt(subNode, "ModelType", settings.ModelType);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor DefeatureSettings");
			}
		}
		static private void GetViaSettingsFromXML(System.Xml.XmlNode inputNode, ViaSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("ViaSettings");
				if (subNode != null)
				{
					// A missing or unrecognised ViaStyle resets it to k25DViaWirebond rather than
					// keeping its current value.
					settings.ViaStyle = XMLNodeToViaStyle(subNode, "ViaStyle");
					settings.ViaNumSides = XMLNodeToInt(subNode, "ViaNumSides", settings.ViaNumSides);
					settings.ViaDensity = XMLNodeToDouble(subNode, "ViaDensity", settings.ViaDensity);
					settings.ViaMaterial = XMLNodeToString(subNode, "ViaMaterial", settings.ViaMaterial);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor ViaSettings");
			}
		}
		static private void GetCurveApproxSettingsFromXML(System.Xml.XmlNode inputNode, CurveApproxSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("CurveApproxSettings");
				if (subNode != null)
				{
					settings.ArcAngle = XMLNodeToString(subNode, "ArcAngle", settings.ArcAngle);
					settings.StartAzimuth = XMLNodeToString(subNode, "StartAzimuth", settings.StartAzimuth);
					settings.MaxArcPoints = XMLNodeToInt(subNode, "MaxArcPoints", settings.MaxArcPoints);
					settings.UseArcToChordError = XMLNodeToBool(subNode, "UseArcToChordError", settings.UseArcToChordError);
					settings.ArcToChordError = XMLNodeToString(subNode, "ArcToChordError", settings.ArcToChordError);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor CurveApproxSettings");
			}
		}
		static private void GetAdvancedMeshSettingsFromXML(System.Xml.XmlNode inputNode, AdvancedMeshSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("AdvancedMeshSettings");
				if (subNode != null)
				{
					settings.MeshDisplayAttributes = XMLNodeToString(subNode, "MeshDisplayAttributes", settings.MeshDisplayAttributes);
					settings.Replace3DTriangles = XMLNodeToBool(subNode, "Replace3DTriangles", settings.Replace3DTriangles);
					settings.LayerSnapTol = XMLNodeToString(subNode, "LayerSnapTol", settings.LayerSnapTol);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor AdvancedMeshSettings");
			}
		}
		static private void GetModellingSettingsFromXML(System.Xml.XmlNode inputNode, ModellingSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("ModellingSettings");
				if (subNode != null)
				{
					settings.ZeroMetalLayerThickness = XMLNodeToString(subNode, "ZeroMetalLayerThickness", settings.ZeroMetalLayerThickness);
					settings.ThinDielectric = XMLNodeToString(subNode, "ThinDielectric", settings.ThinDielectric);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor ModellingSettings");
			}
		}

		static private void GetAdaptiveSettingsFromXML(System.Xml.XmlNode inputNode, AdaptiveSettings settings, List<SweepData> sweepDataList)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("AdaptiveSettings");
				if (subNode != null)
				{
					// These lists take their default frequency from sweepDataList[0]. Every caller
					// that passes SweepDataList reads the sweeps first, so keep
					// GetSweepDataListFromXml ahead of the settings reader, or the defaults fall
					// back to 5GHz.
					GetAdaptiveFrequencyDataListFromXml(subNode, settings.GetAdaptiveFrequencyDataList(AdaptiveSettings.TAdaptType.kSingle),
						sweepDataList, "SingleFrequencyDataList", true);
					GetAdaptiveFrequencyDataListFromXml(subNode, settings.GetAdaptiveFrequencyDataList(AdaptiveSettings.TAdaptType.kBroadband),
						sweepDataList, "BroadbandFrequencyDataList");
					GetAdaptiveFrequencyDataListFromXml(subNode, settings.GetAdaptiveFrequencyDataList(AdaptiveSettings.TAdaptType.kMultiFrequencies),
						sweepDataList, "MultiFrequencyDataList");
					settings.DoAdaptive = XMLNodeToBool(subNode, "DoAdaptive", settings.DoAdaptive);
					settings.SaveFields = XMLNodeToBool(subNode, "SaveFields", settings.SaveFields);
					settings.SaveRadFieldsOnly = XMLNodeToBool(subNode, "SaveRadFieldsOnly", settings.SaveRadFieldsOnly);
					settings.MaxRefinePerPass = XMLNodeToInt(subNode, "MaxRefinePerPass", settings.MaxRefinePerPass);
					settings.MinPasses = XMLNodeToInt(subNode, "MinPasses", settings.MinPasses);
					settings.MinConvergedPasses = XMLNodeToInt(subNode, "MinConvergedPasses", settings.MinConvergedPasses);
					// Enum readers do not take the current value as a fallback. If AdaptType is
					// missing, it resets to kSingle even when the settings held another type.
					settings.AdaptType = XMLNodeToAdaptType(subNode, "AdaptType");
					settings.Basic = XMLNodeToBool(subNode, "Basic", settings.Basic);

				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor AdaptiveSettings");
			}
		}
		static private void GetHFSSAdaptiveSettingsFromXML(System.Xml.XmlNode inputNode, HFSSAdaptiveSettings settings,
			List<SweepData> sweepDataList)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("HFSSAdaptiveSettings");
				// Older files nest HFSSAdaptiveSettings inside an HFSSSimulationSettings element.
				// The top-level element is preferred when both exist.
				if (subNode == null)
				{
					System.Xml.XmlNode HFSSSimulationSettingsSubNode = inputNode.SelectSingleNode("HFSSSimulationSettings");
					if (HFSSSimulationSettingsSubNode != null)
					{
						subNode = HFSSSimulationSettingsSubNode.SelectSingleNode("HFSSAdaptiveSettings");
					}
				}

				if (subNode != null)
				{
					settings.UseMaxRefinement = XMLNodeToBool(subNode, "UseMaxRefinement", settings.UseMaxRefinement);
					settings.MaxRefinement = XMLNodeToInt(subNode, "MaxRefinement", settings.MaxRefinement);
					settings.UseConvergenceMatrix = XMLNodeToBool(subNode, "UseConvergenceMatrix", settings.UseConvergenceMatrix);
					GetMatrixConvDataFromXml(subNode, settings.MatrixConvData);

					// The generic adaptive fields are read from inside HFSSAdaptiveSettings,
					// because subNode is passed as the parent here. So the AdaptiveSettings child
					// must sit within HFSSAdaptiveSettings.
					GetAdaptiveSettingsFromXML(subNode, settings, sweepDataList);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor HFSSAdaptiveSettings");
			}
		}
		static private void GetPEMAdaptiveSettingsFromXML(System.Xml.XmlNode inputNode, AdaptiveSettings settings,
			List<SweepData> sweepDataList)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("AdaptiveSettings");
				// The PlanarEM layout may nest AdaptiveSettings under PEMSimulationSettings.
				// inputNode is switched to that element, because GetAdaptiveSettingsFromXML looks
				// up AdaptiveSettings again beneath whatever node it is given.
				if (subNode == null)
				{
					System.Xml.XmlNode PEMSimulationSettingsSubNode = inputNode.SelectSingleNode("PEMSimulationSettings");
					if (PEMSimulationSettingsSubNode != null)
					{
						subNode = PEMSimulationSettingsSubNode.SelectSingleNode("AdaptiveSettings");
						inputNode = PEMSimulationSettingsSubNode;
					}
				}

				if (subNode != null)
				{
					GetAdaptiveSettingsFromXML(inputNode, settings, sweepDataList);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor PEMAdaptiveSettings");
			}
		}
		static private void GetFixedMeshSettingsFromXML(System.Xml.XmlNode inputNode, FixedMeshSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("FixedMeshSettings");

				// Older layouts nest FixedMeshSettings under PEMSimulationSettings. The top-level
				// element wins when both exist.
				if (subNode == null)
				{
					System.Xml.XmlNode PEMSimulationSettingsSubNode = inputNode.SelectSingleNode("PEMSimulationSettings");
					if (PEMSimulationSettingsSubNode != null)
					{
						subNode = PEMSimulationSettingsSubNode.SelectSingleNode("FixedMeshSettings");
					}
				}
				if (subNode != null)
				{
					settings.UseEdgeMesh = XMLNodeToBool(subNode, "UseEdgeMesh", settings.UseEdgeMesh);
					settings.UseEdgeMeshAbsLength = XMLNodeToBool(subNode, "UseEdgeMeshAbsLength", settings.UseEdgeMeshAbsLength);
					settings.EdgeMeshRatio = XMLNodeToDouble(subNode, "EdgeMeshRatio", settings.EdgeMeshRatio);
					settings.EdgeMeshAbsLength = XMLNodeToString(subNode, "EdgeMeshAbsLength", settings.EdgeMeshAbsLength);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor FixedMeshSettings");
			}
		}
		static private void GetQualityRefineSettingsFromXML(System.Xml.XmlNode inputNode, QualityRefineSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("QualityRefineSettings");
				// Older layouts nest QualityRefineSettings under HFSSSimulationSettings.
				if (subNode == null)
				{
					System.Xml.XmlNode HFSSSimulationSettingsSubNode = inputNode.SelectSingleNode("HFSSSimulationSettings");
					if (HFSSSimulationSettingsSubNode != null)
					{
						subNode = HFSSSimulationSettingsSubNode.SelectSingleNode("QualityRefineSettings");
					}
				}
				if (subNode != null)
				{
					settings.QualityRefine = XMLNodeToBool(subNode, "QualityRefine", settings.QualityRefine);
					settings.UniformityRefine = XMLNodeToBool(subNode, "UniformityRefine", settings.UniformityRefine);
					settings.MinAngle = XMLNodeToString(subNode, "MinAngle", settings.MinAngle);
					settings.MaxRatio = XMLNodeToDouble(subNode, "MaxRatio", settings.MaxRatio);
					settings.LayerProjectThickness = XMLNodeToString(subNode, "LayerProjectThickness", settings.LayerProjectThickness);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor QualityRefineSettings");
			}
		}
		static private void GetHFSSPortSettingsFromXML(System.Xml.XmlNode inputNode, HFSSPortSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("HFSSPortSettings");
				// Older layouts nest HFSSPortSettings under HFSSSimulationSettings.
				if (subNode == null)
				{
					System.Xml.XmlNode HFSSSimulationSettingsSubNode = inputNode.SelectSingleNode("HFSSSimulationSettings");
					if (HFSSSimulationSettingsSubNode != null)
					{
						subNode = HFSSSimulationSettingsSubNode.SelectSingleNode("HFSSPortSettings");
					}
				}
				if (subNode != null)
				{
					settings.MaxDeltaZ0 = XMLNodeToDouble(subNode, "MaxDeltaZ0", settings.MaxDeltaZ0);
					settings.SetTrianglesWavePort = XMLNodeToBool(subNode, "SetTrianglesWavePort", settings.SetTrianglesWavePort);
					settings.MinTrianglesWavePort = XMLNodeToInt(subNode, "MinTrianglesWavePort", settings.MinTrianglesWavePort);
					settings.MaxTrianglesWavePort = XMLNodeToInt(subNode, "MaxTrianglesWavePort", settings.MaxTrianglesWavePort);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor HFSSPortSettings");
			}
		}
		static private void GetDCRSettingsFromXML(System.Xml.XmlNode inputNode, DCRSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("DCRSettings");
				// Older layouts nest DCRSettings under HFSSSimulationSettings.
				if (subNode == null)
				{
					System.Xml.XmlNode HFSSSimulationSettingsSubNode = inputNode.SelectSingleNode("HFSSSimulationSettings");
					if (HFSSSimulationSettingsSubNode != null)
					{
						subNode = HFSSSimulationSettingsSubNode.SelectSingleNode("DCRSettings");
					}
				}
				if (subNode != null)
				{
					settings.ConductionMaxPasses = XMLNodeToInt(subNode, "ConductionMaxPasses", settings.ConductionMaxPasses);
					settings.ConductionMinPasses = XMLNodeToInt(subNode, "ConductionMinPasses", settings.ConductionMinPasses);
					settings.ConductionMinConvergedPasses = XMLNodeToInt(subNode, "ConductionMinConvergedPasses", settings.ConductionMinConvergedPasses);
					settings.ConductionPerError = XMLNodeToDouble(subNode, "ConductionPerError", settings.ConductionPerError);
					settings.ConductionPerRefine = XMLNodeToDouble(subNode, "ConductionPerRefine", settings.ConductionPerRefine);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor DCRSettings");
			}
		}
		static private void GetHFSSSolverSettingsFromXML(System.Xml.XmlNode inputNode, HFSSSolverSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("HFSSSolverSettings");
				// Older layouts nest HFSSSolverSettings under HFSSSimulationSettings.
				if (subNode == null)
				{
					System.Xml.XmlNode HFSSSimulationSettingsSubNode = inputNode.SelectSingleNode("HFSSSimulationSettings");
					if (HFSSSimulationSettingsSubNode != null)
					{
						subNode = HFSSSimulationSettingsSubNode.SelectSingleNode("HFSSSolverSettings");
					}
				}
				if (subNode != null)
				{
					settings.OrderBasis = XMLNodeToInt(subNode, "OrderBasis", settings.OrderBasis);
					// The solver type is first reset to direct, so a stored value never survives.
					// A SolverType element wins. Otherwise the boolean UseHFSSIterativeSolver is
					// used: only true gives iterative, and false or missing leaves direct.
					settings.SolverType = HFSSSolverSettings.TSolverType.kDirectSolver;
					if (subNode.SelectSingleNode("SolverType") != null)
						settings.SolverType = XMLNodeToHFSSSolverType(subNode, "SolverType");
					else if (subNode.SelectSingleNode("UseHFSSIterativeSolver") != null)
					{
						// TryParse overwrites this value. Text that is present but not "true" or
						// "false" gives false.
						bool useit = false;
						useit = XMLNodeToBool(subNode, "UseHFSSIterativeSolver", useit);
						settings.UseHFSSIterativeSolver = useit;
						// Only a true value changes the type away from direct.
						if (useit)
							settings.SolverType = HFSSSolverSettings.TSolverType.kIterativeSolver;
					}
					settings.RelativeResidual = XMLNodeToDouble(subNode, "RelativeResidual", settings.RelativeResidual);
					settings.UseShellElements = XMLNodeToBool(subNode, "UseShellElements", settings.UseShellElements);
					settings.EnhancedLowFreqAccuracy = XMLNodeToBool(subNode, "EnhancedLowFreqAccuracy", settings.EnhancedLowFreqAccuracy);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor HFSSSolverSettings");
			}
		}
		static private void GetPEMSolverSettingsFromXML(System.Xml.XmlNode inputNode, PEMSolverSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("PEMSolverSettings");
				// Older layouts nest PEMSolverSettings under PEMSimulationSettings.
				if (subNode == null)
				{
					System.Xml.XmlNode PEMSimulationSettingsSubNode = inputNode.SelectSingleNode("PEMSimulationSettings");
					if (PEMSimulationSettingsSubNode != null)
					{
						subNode = PEMSimulationSettingsSubNode.SelectSingleNode("PEMSolverSettings");
					}
				}
				if (subNode != null)
				{
					settings.UseLoopTree = XMLNodeToBool(subNode, "UseLoopTree", settings.UseLoopTree);
					settings.AccuracyLevel = XMLNodeToInt(subNode, "AccuracyLevel", settings.AccuracyLevel);
					// Any text other than kSpiralInductor, and a missing element, gives kGeneric.
					settings.DesignType = XMLNodeToDesignType(subNode, "DesignType");
					settings.StartFastSolverAt = XMLNodeToInt(subNode, "StartFastSolverAt", settings.StartFastSolverAt);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor PEMSolverSettings");
			}
		}
		static private void GetSIWAdvancedSettingsFromXML(System.Xml.XmlNode inputNode, SIWAdvancedSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("SIWAdvancedSettings");
				if (subNode != null)
				{
					settings.IncludeCoPlaneCoupling = XMLNodeToBool(subNode, "IncludeCoPlaneCoupling", settings.IncludeCoPlaneCoupling);
					settings.IncludeInterPlaneCoupling = XMLNodeToBool(subNode, "IncludeInterPlaneCoupling", settings.IncludeInterPlaneCoupling);
					settings.IncludeSplitPlaneCoupling = XMLNodeToBool(subNode, "IncludeSplitPlaneCoupling", settings.IncludeSplitPlaneCoupling);
					settings.IncludeFringeCoupling = XMLNodeToBool(subNode, "IncludeFringeCoupling", settings.IncludeFringeCoupling);
					settings.IncludeTraceCoupling = XMLNodeToBool(subNode, "IncludeTraceCoupling", settings.IncludeTraceCoupling);
					settings.XtalkThreshold = XMLNodeToString(subNode, "XtalkThreshold", settings.XtalkThreshold);
					settings.MaxCoupledLines = XMLNodeToInt(subNode, "MaxCoupledLines", settings.MaxCoupledLines);
					settings.MinVoidArea = XMLNodeToString(subNode, "MinVoidArea", settings.MinVoidArea);
					settings.MinPadAreaToMesh = XMLNodeToString(subNode, "MinPadAreaToMesh", settings.MinPadAreaToMesh);
					settings.MinPlaneAreaToMesh = XMLNodeToString(subNode, "MinPlaneAreaToMesh", settings.MinPlaneAreaToMesh);
					settings.SnapLengthThreshold = XMLNodeToString(subNode, "SnapLengthThreshold", settings.SnapLengthThreshold);
					settings.MeshAutoMatic = XMLNodeToBool(subNode, "MeshAutoMatic", settings.MeshAutoMatic);
					settings.MeshFrequency = XMLNodeToString(subNode, "MeshFrequency", settings.MeshFrequency);
					settings.ReturnCurrentDistribution = XMLNodeToBool(subNode, "ReturnCurrentDistribution", settings.ReturnCurrentDistribution);
					settings.IncludeVISources = XMLNodeToBool(subNode, "IncludeVISources", settings.IncludeVISources);
					settings.IncludeInfGnd = XMLNodeToBool(subNode, "IncludeInfGnd", settings.IncludeInfGnd);
					settings.InfGndLocation = XMLNodeToString(subNode, "InfGndLocation", settings.InfGndLocation);
					settings.PerformERC = XMLNodeToBool(subNode, "PerformERC", settings.PerformERC);
					settings.IgnoreNonFunctionalPads = XMLNodeToBool(subNode, "IgnoreNonFunctionalPads", settings.IgnoreNonFunctionalPads);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor SIWAdvancedSettings");
			}
		}
		static private void GetSIWDCSettingsFromXML(System.Xml.XmlNode inputNode, SIWDCSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("SIWDCSettings");
				if (subNode != null)
				{
					settings.UseDCCustomSettings = XMLNodeToBool(subNode, "UseDCCustomSettings", settings.UseDCCustomSettings);
					settings.ComputeInductance = XMLNodeToBool(subNode, "ComputeInductance", settings.ComputeInductance);
					settings.PlotJV = XMLNodeToBool(subNode, "PlotJV", settings.PlotJV);
					settings.ContactRadius = XMLNodeToString(subNode, "ContactRadius", settings.ContactRadius);
					settings.DCSliderPos = XMLNodeToInt(subNode, "DCSliderPos", settings.DCSliderPos);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor SIWDCSettings");
			}
		}
		static private void GetSIWDCAdvancedSettingsFromXML(System.Xml.XmlNode inputNode, SIWDCAdvancedSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("SIWDCAdvancedSettings");
				if (subNode != null)
				{
					settings.DcMinPlaneAreaToMesh = XMLNodeToString(subNode, "DcMinPlaneAreaToMesh", settings.DcMinPlaneAreaToMesh);
					settings.DcMinVoidAreaToMesh = XMLNodeToString(subNode, "DcMinVoidAreaToMesh", settings.DcMinVoidAreaToMesh);
					settings.MaxInitMeshEdgeLength = XMLNodeToString(subNode, "MaxInitMeshEdgeLength", settings.MaxInitMeshEdgeLength);
					settings.PerformAdaptiveRefinement = XMLNodeToBool(subNode, "PerformAdaptiveRefinement", settings.PerformAdaptiveRefinement);
					settings.MaxNumPasses = XMLNodeToInt(subNode, "MaxNumPasses", settings.MaxNumPasses);
					settings.MinNumPasses = XMLNodeToInt(subNode, "MinNumPasses", settings.MinNumPasses);
					settings.PercentLocalRefinement = XMLNodeToDouble(subNode, "PercentLocalRefinement", settings.PercentLocalRefinement);
					settings.EnergyError = XMLNodeToDouble(subNode, "EnergyError", settings.EnergyError);
					settings.MeshBws = XMLNodeToBool(subNode, "MeshBws", settings.MeshBws);
					settings.RefineBws = XMLNodeToBool(subNode, "RefineBws", settings.RefineBws);
					settings.MeshVias = XMLNodeToBool(subNode, "MeshVias", settings.MeshVias);
					settings.RefineVias = XMLNodeToBool(subNode, "RefineVias", settings.RefineVias);
					settings.NumBwSides = XMLNodeToInt(subNode, "NumBwSides", settings.NumBwSides);
					settings.NumViaSides = XMLNodeToInt(subNode, "NumViaSides", settings.NumViaSides);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor SIWDCAdvancedSettings");
			}
		}
		static private void GetSIWDCIRSettingsFromXML(System.Xml.XmlNode inputNode, SIWDCIRSettings settings)
		{
			try
			{
				System.Xml.XmlNode subNode = inputNode.SelectSingleNode("SIWDCIRSettings");
				if (subNode != null)
				{
					settings.IcepakTempFile = XMLNodeToString(subNode, "IcepakTempFile", settings.IcepakTempFile);
					settings.ExportDCThermalData = XMLNodeToBool(subNode, "ExportDCThermalData", settings.ExportDCThermalData);
					settings.ImportThermalData = XMLNodeToBool(subNode, "ImportThermalData", settings.ImportThermalData);
					settings.FullDCReportPath = XMLNodeToString(subNode, "FullDCReportPath", settings.FullDCReportPath);
					settings.ViaReportPath = XMLNodeToString(subNode, "ViaReportPath", settings.ViaReportPath);
					settings.PerPinResPath = XMLNodeToString(subNode, "PerPinResPath", settings.PerPinResPath);
					settings.DCReportConfigFile = XMLNodeToString(subNode, "DCReportConfigFile", settings.DCReportConfigFile);
					settings.DCReportShowActiveDevices = XMLNodeToBool(subNode, "DCReportShowActiveDevices", settings.DCReportShowActiveDevices);
					settings.PerPinUsePinFormat = XMLNodeToBool(subNode, "PerPinUsePinFormat", settings.PerPinUsePinFormat);
					settings.UseLoopResForPerPin = XMLNodeToBool(subNode, "UseLoopResForPerPin", settings.UseLoopResForPerPin);

					// If SourceTermsToGround is missing, the helper reports an error and returns
					// null. The Count check then throws, and the catch below reports it, after all
					// the scalar fields above are already set.
					Dictionary<String, String> srcTerms = XMLNodeToStringStringDictionary(subNode, "SourceTermsToGround");

					if (srcTerms.Count > 0)
					{
						// The pairs read replace those held.
						settings.SourceTermsToGround.Clear();
						foreach (var kv in srcTerms)
						{
							// The values must be integer text, or Convert.ToInt32 throws. The
							// exception is caught below, and the pairs after it are not added.
							settings.SourceTermsToGround.Add(kv.Key, Convert.ToInt32(kv.Value));
						}
					}
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLfor SIWDCIRSettings");
			}
		}

		/// <summary>
		/// Appends to the given list and never clears it, so calling it twice on the same list
		/// duplicates entries.
		/// </summary>
		static private void GetParallelHFSSRegionsSimConfigFromXml(System.Xml.XmlNode inputNode,
			List<CHFSSRegionComputeResource> parallelHFSSRegionsSimCfg)
		{
			try
			{
				System.Xml.XmlNode parallelHFSSRegionsSimCfgNode = inputNode.SelectSingleNode("HFSSRegionsParallelSimConfig");

				if (parallelHFSSRegionsSimCfgNode != null)
				{
					var nodes = parallelHFSSRegionsSimCfgNode.SelectNodes("HFSSRegionComputeResource");

					foreach (System.Xml.XmlNode node in nodes)
					{
						CHFSSRegionComputeResource cfg = new CHFSSRegionComputeResource();

						// The current RegionID is turned into text so that a missing element
						// parses back to the same value. Text that does not parse leaves nv at 0
						// after TryParse.
						String tmp = XMLNodeToString(node, "RegionID", cfg.RegionID.ToString());
						int nv = 1;
						int.TryParse(tmp, out nv);
						cfg.RegionID = nv;

						// ComputeResourcePercentage follows the same pattern. Text that is present
						// but not a number gives 0 after TryParse.
						tmp = XMLNodeToString(node, "ComputeResourcePercentage", cfg.ComputeResourcePercentage.ToString(CultureInfo.InvariantCulture));
						double dv = 100;
						double.TryParse(tmp, CultureInfo.InvariantCulture, out dv);
						cfg.ComputeResourcePercentage = dv;

						parallelHFSSRegionsSimCfg.Add(cfg);
					}

				}

			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for HFSSRegionComputeResource");
			}
		}

		/// <summary>
		/// MatrixConvData fields keep their current values when the element is missing.
		/// </summary>
		static private void GetMatrixConvDataFromXml(System.Xml.XmlNode inputNode, MatrixConvData matrixConvData)
		{
			try
			{
				System.Xml.XmlNode matrixConvDataNode = inputNode.SelectSingleNode("MatrixConvData");
				if (matrixConvDataNode != null)
				{
					matrixConvData.AllConstant = XMLNodeToBool(matrixConvDataNode, "AllConstant", matrixConvData.AllConstant);
					matrixConvData.AllDiagConstant = XMLNodeToBool(matrixConvDataNode, "AllDiagConstant", matrixConvData.AllDiagConstant);
					matrixConvData.AllOffDiagConstant = XMLNodeToBool(matrixConvDataNode, "AllOffDiagConstant", matrixConvData.AllOffDiagConstant);
					matrixConvData.MagMinThreshold = XMLNodeToDouble(matrixConvDataNode, "MagMinThreshold", matrixConvData.MagMinThreshold);
					GetMatrixConvEntryListFromXml(matrixConvDataNode, matrixConvData.MatrixConvEntryList);
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for MatrixConvData");
			}
		}

		static private void GetMatrixConvEntryListFromXml(System.Xml.XmlNode inputNode, List<MatrixConvEntry> matrixConvEntryList)
		{
			try
			{
				System.Xml.XmlNode matrixConvEntryListNode = inputNode.SelectSingleNode("MatrixConvEntryList");

				if (matrixConvEntryListNode != null)
				{
					// Every MatrixConvEntry child is read, in document order, and replaces the entries held.
					matrixConvEntryList.Clear();
					foreach (System.Xml.XmlNode matrixConvEntryNode in matrixConvEntryListNode.SelectNodes("MatrixConvEntry"))
					{
						MatrixConvEntry entry;
						// A fresh entry starts from MatrixConvEntry defaults, and missing ports
						// and limits keep them.
						entry = entry = new MatrixConvEntry();
						entry.Port1 = XMLNodeToString(matrixConvEntryNode, "Port1", entry.Port1);
						entry.Port2 = XMLNodeToString(matrixConvEntryNode, "Port2", entry.Port2);
						entry.MagLimit = XMLNodeToString(matrixConvEntryNode, "MagLimit", entry.MagLimit);
						entry.PhaseLimit = XMLNodeToString(matrixConvEntryNode, "PhaseLimit", entry.PhaseLimit);
						matrixConvEntryList.Add(entry);
					}
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for MatrixConvEntry");
			}
		}

		static private SweepData.TFreqSweepType XMLNodeToFreqSweepType(System.Xml.XmlNode inputNode, String typeName, String legacytypeName)
		{
			try
			{
				SweepData.TFreqSweepType freqSweepType = SweepData.TFreqSweepType.kInterpolatingSweep;

				System.Xml.XmlNode freqSweepNode = inputNode.SelectSingleNode(typeName);
				if (freqSweepNode != null)
				{
					String tStr = freqSweepNode.InnerText;
					// The type text must match exactly. Unknown text gives an interpolating sweep.
					if (tStr == "kInterpolatingSweep")
						freqSweepType = SweepData.TFreqSweepType.kInterpolatingSweep;
					else if (tStr == "kDiscreteSweep")
						freqSweepType = SweepData.TFreqSweepType.kDiscreteSweep;
					else if (tStr == "kBroadbandFastSweep")
						freqSweepType = SweepData.TFreqSweepType.kBroadbandFastSweep;
				}
				else
				{
					// migration for legacy .aedtz file generated from 16.2 or earlier releases
					System.Xml.XmlNode legacyfreqSweepNode = inputNode.SelectSingleNode(legacytypeName);
					if (legacyfreqSweepNode != null)
					{
						bool isDiscrete = XMLNodeToBool(legacyfreqSweepNode, "IsDiscrete", false);
						if (isDiscrete)
							freqSweepType = SweepData.TFreqSweepType.kDiscreteSweep;
						else
							freqSweepType = SweepData.TFreqSweepType.kInterpolatingSweep;
					}
				}
				return freqSweepType;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for Sweep type");
				return SweepData.TFreqSweepType.kInterpolatingSweep;
			}
		}
		/// <summary>
		/// A new SweepData is built for each element. Fields missing from the XML keep the
		/// SweepData defaults, not the values of the dropped sweeps.
		/// </summary>
		static private void GetSweepDataListFromXml(System.Xml.XmlNode inputNode, List<SweepData> sweepDataList)
		{
			try
			{
				System.Xml.XmlNode sweepNode = inputNode.SelectSingleNode("SweepDataList");
				if (sweepNode != null)
				{
					// The existing sweeps are dropped only when a SweepDataList element is
					// present. Without it the caller's list is left as it was, so missing XML does
					// not wipe sweeps.
					if (sweepDataList.Count > 0)
					{
						sweepDataList.Clear();
					}

					var nodes = sweepNode.SelectNodes("SweepData");

					foreach (System.Xml.XmlNode node in nodes)
					{
						// SelectNodes never yields null items. The check only guards the loop
						// body.
						if (node != null)
						{
							SweepData sweepData = new SweepData();
							sweepData.Name = XMLNodeToString(node, "Name", sweepData.Name);
							sweepData.Enabled = XMLNodeToBool(node, "Enabled", sweepData.Enabled);
							sweepData.FreqSweepType = XMLNodeToFreqSweepType(node, "FreqSweepType", "IsDiscrete");
							sweepData.UseQ3DForDC = XMLNodeToBool(node, "UseQ3DForDC", sweepData.UseQ3DForDC);
							sweepData.SaveFields = XMLNodeToBool(node, "SaveFields", sweepData.SaveFields);
							sweepData.SaveRadFieldsOnly = XMLNodeToBool(node, "SaveRadFieldsOnly", sweepData.SaveRadFieldsOnly);
							sweepData.RelativeSError = XMLNodeToDouble(node, "RelativeSError", sweepData.RelativeSError);
							sweepData.EnforceCausality = XMLNodeToBool(node, "EnforceCausality", sweepData.EnforceCausality);
							sweepData.EnforcePassivity = XMLNodeToBool(node, "EnforcePassivity", sweepData.EnforcePassivity);
							sweepData.PassivityTolerance = XMLNodeToDouble(node, "PassivityTolerance", sweepData.PassivityTolerance);
							sweepData.ComputeDCPoint = XMLNodeToBool(node, "ComputeDCPoint", sweepData.ComputeDCPoint);
							sweepData.SIwaveWith3DDDM = XMLNodeToBool(node, "SIwaveWith3DDDM", sweepData.SIwaveWith3DDDM);
							sweepData.UseHFSSSolverRegions = XMLNodeToBool(node, "UseHFSSSolverRegions", sweepData.UseHFSSSolverRegions);
							sweepData.UseHFSSSolverRegionSchGen = XMLNodeToBool(node, "UseHFSSSolverRegionSchGen", sweepData.UseHFSSSolverRegionSchGen);
							sweepData.UseHFSSSolverRegionParallelSolve = XMLNodeToBool(node, "UseHFSSSolverRegionParallelSolve", sweepData.UseHFSSSolverRegionParallelSolve);
							sweepData.NumParallelHFSSRegions = XMLNodeToInt(node, "NumParallelHFSSRegions", sweepData.NumParallelHFSSRegions);
							// Region configs are appended to the fresh SweepData's list, one per
							// HFSSRegionComputeResource child, in document order.
							GetParallelHFSSRegionsSimConfigFromXml(node, sweepData.ParallelHFSSRegionSimConfig);
							sweepData.HFSSSolverRegionsSetupName = XMLNodeToString(node, "HFSSSolverRegionsSetupName", sweepData.HFSSSolverRegionsSetupName);
							sweepData.HFSSSolverRegionsSweepName = XMLNodeToString(node, "HFSSSolverRegionsSweepName", sweepData.HFSSSolverRegionsSweepName);
							sweepData.AutoSMatOnlySolve = XMLNodeToBool(node, "AutoSMatOnlySolve", sweepData.AutoSMatOnlySolve);
							sweepData.MinFreqSMatOnlySolve = XMLNodeToString(node, "MinFreqSMatOnlySolve", sweepData.MinFreqSMatOnlySolve);
							sweepData.MaxSolutions = XMLNodeToInt(node, "MaxSolutions", sweepData.MaxSolutions);
							sweepData.InterpUseSMatrix = XMLNodeToBool(node, "InterpUseSMatrix", sweepData.InterpUseSMatrix);
							sweepData.InterpUsePortImpedance = XMLNodeToBool(node, "InterpUsePortImpedance", sweepData.InterpUsePortImpedance);
							sweepData.InterpUsePropConst = XMLNodeToBool(node, "InterpUsePropConst", sweepData.InterpUsePropConst);
							sweepData.InterpUseFullBasis = XMLNodeToBool(node, "InterpUseFullBasis", sweepData.InterpUseFullBasis);
							sweepData.FastSweep = XMLNodeToBool(node, "FastSweep", sweepData.FastSweep);
							sweepData.AdaptiveSampling = XMLNodeToBool(node, "AdaptiveSampling", sweepData.AdaptiveSampling);
							sweepData.EnforceDCAndCausality = XMLNodeToBool(node, "EnforceDCAndCausality", sweepData.EnforceDCAndCausality);
							GetMatrixConvEntryListFromXml(node, sweepData.MatrixConvEntryList);
							sweepData.AdvDCExtrapolation = XMLNodeToBool(node, "AdvDCExtrapolation", sweepData.AdvDCExtrapolation);
							sweepData.MinSolvedFreq = XMLNodeToString(node, "MinSolvedFreq", sweepData.MinSolvedFreq);

							// When either FrequencyString or FrequencyList is present, the one
							// left empty is derived from the other. For example, a list {1GHz,
							// 2GHz} with no string gets its string from
							// SweepData.SetFrequencyString. If both are empty, both stay empty.
							if (node.SelectSingleNode("FrequencyString") != null || node.SelectSingleNode("FrequencyList") != null)
							{
								sweepData.FrequencyString = XMLNodeToString(node, "FrequencyString", sweepData.FrequencyString);
								// XMLNodeToStringList returns an empty list, not null, when
								// FrequencyList is absent, so the Count checks below are safe in
								// that case.
								sweepData.Frequencies = XMLNodeToStringList(node, "FrequencyList");

								if (sweepData.FrequencyString != "" || sweepData.Frequencies.Count > 0)
								{
									if (sweepData.FrequencyString == "")
									{
										sweepData.FrequencyString = SweepData.SetFrequencyString(sweepData.Frequencies);
									}
									else if (sweepData.Frequencies.Count == 0)
									{
										sweepData.Frequencies = SweepData.SetFrequencies(sweepData.FrequencyString);
									}
								}
							}
							sweepDataList.Add(sweepData);
						}
					}
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for Sweep Data");
			}
		}
		static private void GetAdaptiveFrequencyDataListFromXml(System.Xml.XmlNode inputNode,
			List<AdaptiveFrequencyData> adpFreqDataList, List<SweepData> sweepDataList, String name, bool defaultList = false)
		{
			try
			{
				System.Xml.XmlNode adpFreqNode = inputNode.SelectSingleNode(name);
				// Only the single-frequency list (defaultList true) also accepts the element name
				// AdaptiveFrequencyDataList. The broadband and multi-frequency lists accept only
				// their own names.
				if ((adpFreqNode == null) && defaultList)
				{
					adpFreqNode = inputNode.SelectSingleNode("AdaptiveFrequencyDataList");
				}

				if (adpFreqNode != null)
				{
					// This fallback is used when there are no sweeps or when the first sweep has
					// no parsed frequencies. Only the first sweep is ever looked at, whatever the
					// other sweeps hold.
					String defaultFrequency = "5GHz";

					if (sweepDataList.Count > 0)
					{
						if (sweepDataList[0].Frequencies.Count > 0)
						{
							int index = 0;
							if (sweepDataList[0].Frequencies.Count > 1)
							{
								// For more than one frequency the middle entry is taken, by
								// integer division. For example, 5 frequencies give index 2 (the
								// third), and 4 frequencies also give index 2 (the upper of the
								// two middle ones). A single frequency stays at index 0.
								index = sweepDataList[0].Frequencies.Count / 2;
							}

							defaultFrequency = sweepDataList[0].Frequencies[index];
							// The picked list entry is combined with the first sweep's
							// FrequencyString through SweepData.ApplyFrequencyUnit before it
							// becomes the default adaptive frequency.
							defaultFrequency = SweepData.ApplyFrequencyUnit(defaultFrequency, sweepDataList[0].FrequencyString);
						}
					}
					// The entries read replace those held: a list element with no
					// AdaptiveFrequencyData children gives an empty list, as it was written.
					if (adpFreqNode.SelectNodes("AdaptiveFrequencyData").Count == 0)
					{
						adpFreqDataList.Clear();
					}
					else
					{
						adpFreqDataList.Clear();
						var nodes = adpFreqNode.SelectNodes("AdaptiveFrequencyData");
						foreach (System.Xml.XmlNode node in nodes)
						{
							// Every data element yields a new entry. Fields missing from it keep
							// the AdaptiveFrequencyData defaults.
							AdaptiveFrequencyData adaptiveFrequencyData = new AdaptiveFrequencyData();
							// A present but empty AdaptiveFrequency element gives an empty string,
							// not the default. Only a missing element gets the computed default.
							if (node.SelectSingleNode("AdaptiveFrequency") != null)
							{
								adaptiveFrequencyData.AdaptiveFrequency = XMLNodeToString(node, "AdaptiveFrequency", adaptiveFrequencyData.AdaptiveFrequency);
							}
							else
							{
								adaptiveFrequencyData.AdaptiveFrequency = defaultFrequency;
							}
							// MaxDelta stays as text, so units or expressions pass through
							// unparsed.
							adaptiveFrequencyData.MaxDelta = XMLNodeToString(node, "MaxDelta", adaptiveFrequencyData.MaxDelta);
							adaptiveFrequencyData.MaxPasses = XMLNodeToInt(node, "MaxPasses", adaptiveFrequencyData.MaxPasses);
							// If an entry has no Expressions element, the helper reports an error
							// and this field becomes null.
							adaptiveFrequencyData.Expressions = XMLNodeToStringStringDictionary(node, "Expressions");

							if (adaptiveFrequencyData != null)
							{
								adpFreqDataList.Add(adaptiveFrequencyData);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
                NGDesktop.AddErrorMessage(ex, "While reading XML for Adaptive Frequency Data");
            }
		}

		static private void XMLNodeToOptionValueList(String name, String value, List<Nexxim.OptionValue> optionList)
		{
			try
			{
				Boolean bv = false;
				int i = 0;
				double d = 0;
				Nexxim.OptionValue optionValue;
				// Types are tried in order bool, int, double, then string. "true" gives a bool,
				// "1" gives an int rather than a bool, "1.5" or "1e3" gives a real, and anything
				// else is kept as a string.
				if (Boolean.TryParse(value, out bv))
				{
					optionValue = new Nexxim.BoolOptionValue(name, bv);
				}
				else if (int.TryParse(value, out i))
				{
					optionValue = new Nexxim.IntOptionValue(name, i);
				}
					else if (Double.TryParse(value, CultureInfo.InvariantCulture, out d))
				{
					optionValue = new Nexxim.RealOptionValue(name, d);
				}
					else
				optionValue = new Nexxim.StringOptionValue(name, value);

				optionList.Add(optionValue);
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for OptionValue");
			}
		}
		static private String XMLNodeToString(System.Xml.XmlNode inputNode, String dataName, String defaultIfNotPresent)
		{
			try
			{
				String val = defaultIfNotPresent;
				System.Xml.XmlNode subnode = inputNode.SelectSingleNode(dataName);
				if (subnode != null)
				{
					// A present but empty element gives "", not the default. Only a missing
					// element keeps defaultIfNotPresent.
					val = subnode.InnerText;
				}
				return val;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for string");
				// After an exception the caller gets "", not its default.
				return "";
			}
		}
		static private Boolean XMLNodeToBool(System.Xml.XmlNode inputNode, String dataName, Boolean defaultIfNotPresent)
		{
			try
			{
				Boolean val = defaultIfNotPresent;
				System.Xml.XmlNode subnode = inputNode.SelectSingleNode(dataName);
				if (subnode != null)
				{
					// TryParse sets val to false whenever the text is present but not "true" or
					// "false" (case-insensitive). The default applies only when the element is
					// missing.
					Boolean.TryParse(subnode.InnerText, out val);
				}
				return val;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for bool");
				return false;
			}
		}

		static private Double XMLNodeToDouble(System.Xml.XmlNode inputNode, String dataName, Double defaultIfNotPresent)
		{
			try
			{
				Double val = defaultIfNotPresent;
				System.Xml.XmlNode subnode = inputNode.SelectSingleNode(dataName);
				if (subnode != null)
				{
					// Present text that does not parse gives 0.0. Parsing uses the invariant
					// culture, so a decimal point is read the same on every machine.
					Double.TryParse(subnode.InnerText, CultureInfo.InvariantCulture, out val);
				}
				return val;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for double");
				return 0.0;
			}
		}

		static private int XMLNodeToInt(System.Xml.XmlNode inputNode, String dataName, int defaultIfNotPresent)
		{
			try
			{
				int val = defaultIfNotPresent;
				System.Xml.XmlNode subnode = inputNode.SelectSingleNode(dataName);
				if (subnode != null)
				{
					// As with bool, present text that is not an integer gives 0, not the default.
					// Text such as "3.0" or a value beyond the int range also gives 0.
					int.TryParse(subnode.InnerText, out val);
				}
				return val;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for int");
				return 0;
			}
		}

		static private List<String> XMLNodeToStringList(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				List<String> dataList = new List<String>(); ;
				System.Xml.XmlNode dataNode = inputNode.SelectSingleNode(dataName);
				if (dataNode != null)
				{
					char[] splitChar = new char[] { ',' };
					// The text is split on commas, empty pieces are dropped, and each piece is
					// trimmed. For example, "1GHz, 2GHz,,3GHz" gives three entries.
					var sList = dataNode.InnerText.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
					foreach (var s in sList)
					{
						dataList.Add(s.Trim());
					}
				}
				return dataList;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for string list");
				return null;
			}
		}

		static private ViaSettings.T25DViaStyle XMLNodeToViaStyle(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				ViaSettings.T25DViaStyle viaStyle = ViaSettings.T25DViaStyle.k25DViaWirebond;

				System.Xml.XmlNode viaStyleNode = inputNode.SelectSingleNode(dataName);
				if (viaStyleNode != null)
				{
					String tStr = viaStyleNode.InnerText;
					if (tStr == "k25DViaRibbon")
						viaStyle = ViaSettings.T25DViaStyle.k25DViaRibbon;
					else if (tStr == "k25DViaMesh")
						viaStyle = ViaSettings.T25DViaStyle.k25DViaMesh;
					else if (tStr == "k25DViaField")
						viaStyle = ViaSettings.T25DViaStyle.k25DViaField;
				}

				return viaStyle;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for ViaStyle");
				return ViaSettings.T25DViaStyle.k25DViaWirebond;
			}
		}

		static private PEMSolverSettings.TDesignType XMLNodeToDesignType(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				PEMSolverSettings.TDesignType designType = PEMSolverSettings.TDesignType.kGeneric;

				System.Xml.XmlNode designTypeNode = inputNode.SelectSingleNode(dataName);
				if (designTypeNode != null)
				{
					String tStr = designTypeNode.InnerText;
					if (tStr == "kSpiralInductor")
						designType = PEMSolverSettings.TDesignType.kSpiralInductor;
				}

				return designType;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for DesignType");
				return PEMSolverSettings.TDesignType.kGeneric;
			}
		}
		static private TSimSetupType XMLNodeToSimSetupType(System.Xml.XmlNode inputNode, String dataName)
		{
			// eVal is declared outside the try so that the catch returns the same default.
			TSimSetupType eVal = TSimSetupType.kHFSS;
			try
			{

				System.Xml.XmlNode node = inputNode.SelectSingleNode(dataName);
				// Older layouts keep SimSetupType under SimulationSettings, so that element is
				// searched when the root has none.
				if (node == null)
				{
					System.Xml.XmlNode settingNode = inputNode.SelectSingleNode("SimulationSettings");
					if (settingNode != null)
					{
						node = settingNode.SelectSingleNode(dataName);
					}
				}
				if (node != null)
				{
					// Every kind is recognised by its member name, as SimSetupInfo.ToXML writes it.
					// Any other text, and a missing element, gives kHFSS.
					String tStr = node.InnerText;
					if (Enum.IsDefined(typeof(TSimSetupType), tStr) && tStr != "kNumSetupTypes")
						eVal = (TSimSetupType)Enum.Parse(typeof(TSimSetupType), tStr);
				}

				return eVal;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SimSetupType");
				return eVal;
			}
		}
		static private int XMLNodeToConvergence(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				int convergence = 0;

				// The result is the enum's integer value. Unknown text and a missing element both
				// give 0.
				System.Xml.XmlNode ctypeNode = inputNode.SelectSingleNode(dataName);
				if (ctypeNode != null)
				{
					String tStr = ctypeNode.InnerText;
					if (tStr == "kBetaDevice")
						convergence = (int)Nexxim.TConvergence.kBetaDevice;
					else if (tStr == "kDevice")
						convergence = (int)Nexxim.TConvergence.kDevice;
					else if (tStr == "kPsuedoTransient")
						convergence = (int)Nexxim.TConvergence.kPsuedoTransient;
					else if (tStr == "kModifiedBetaDevice")
						convergence = (int)Nexxim.TConvergence.kModifiedBetaDevice;
					else if (tStr == "kAlphaBetaDevice")
						convergence = (int)Nexxim.TConvergence.kAlphaBetaDevice;
				}

				return convergence;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for convergence");
				return 0;
			}
		}
		static private String XMLNodeToSElementNoiseModel(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				String noiseModel = "None";

				System.Xml.XmlNode nmNode = inputNode.SelectSingleNode(dataName);
				if (nmNode != null)
				{
					String tStr = nmNode.InnerText;
					if (tStr == "kExternal")
						noiseModel = "External";
					else if (tStr == "kInternal")
						noiseModel = "kInternal";
				}

				return noiseModel;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SElementNoiseModel");
				return "";
			}
		}
		static private AdaptiveSettings.TAdaptType XMLNodeToAdaptType(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				// kSingle is used when the element is missing or its text is unknown.
				AdaptiveSettings.TAdaptType adaptType = AdaptiveSettings.TAdaptType.kSingle;

				System.Xml.XmlNode atypeNode = inputNode.SelectSingleNode(dataName);
				if (atypeNode != null)
				{
					String tStr = atypeNode.InnerText;
					if (tStr == "kMultiFrequencies")
						adaptType = AdaptiveSettings.TAdaptType.kMultiFrequencies;
					else if (tStr == "kBroadband")
						adaptType = AdaptiveSettings.TAdaptType.kBroadband;
				}

				return adaptType;
			}
			catch(Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for AdaptType");
				return AdaptiveSettings.TAdaptType.kSingle;
			}
		}
		static private MeshOperation.TMeshOpType XMLNodeToMeshOpType(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				// kMeshSetupBase means no operation object is created by the caller.
				MeshOperation.TMeshOpType meshOpType = MeshOperation.TMeshOpType.kMeshSetupBase;

				System.Xml.XmlNode meshOpTypeNode = inputNode.SelectSingleNode(dataName);
				if (meshOpTypeNode != null)
				{
					String tStr = meshOpTypeNode.InnerText;
					if (tStr == "kMeshSetupLength")
						meshOpType = MeshOperation.TMeshOpType.kMeshSetupLength;
					else if (tStr == "kMeshSetupSkinDepth")
						meshOpType = MeshOperation.TMeshOpType.kMeshSetupSkinDepth;
				}

				return (meshOpType);

			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLNodeToMeshOpType");
				return MeshOperation.TMeshOpType.kMeshSetupBase;
			}
		}
		static private HFSSSolverSettings.TSolverType XMLNodeToHFSSSolverType(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				// Unknown text gives kDirectSolver, the same value the caller resets to.
				HFSSSolverSettings.TSolverType solverType = HFSSSolverSettings.TSolverType.kDirectSolver;

				System.Xml.XmlNode typeNode = inputNode.SelectSingleNode(dataName);
				if (typeNode != null)
				{
					String tStr = typeNode.InnerText;
					if (tStr == "kIterativeSolver")
						solverType = HFSSSolverSettings.TSolverType.kIterativeSolver;
					else if (tStr == "kAutoSolver")
						solverType = HFSSSolverSettings.TSolverType.kAutoSolver;
				}

				return (solverType);

			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLNodeToHFSSSolverType");
				return HFSSSolverSettings.TSolverType.kAutoSolver;
			}
		}

		static private List<Tuple<String, String, Boolean>> XMLNodeToTupleList(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				System.Xml.XmlNode node = inputNode.SelectSingleNode(dataName);
				List<Tuple<String, String, Boolean>> tupleList = new List<Tuple<String, String, Boolean>>();
				// Each child must have Net, Layer and IsSheet elements. Any missing one, or a
				// missing dataName element, ends in the catch with null. IsSheet text that does
				// not parse gives false.
				foreach (System.Xml.XmlNode tuple in node.ChildNodes)
				{
					String netName = tuple.SelectSingleNode("Net").InnerText;
					String layerName = tuple.SelectSingleNode("Layer").InnerText;
					Boolean isSheet = false;
					Boolean.TryParse(tuple.SelectSingleNode("IsSheet").InnerText, out isSheet);
					Tuple<String, String, Boolean> t = new Tuple<String, String, Boolean>(netName, layerName, isSheet);
					tupleList.Add(t);
				}
				return tupleList;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XMLNodeToTupleList");
				return null;
			}
		}

		static private void GetMeshOperationsFromXML(System.Xml.XmlNode inputNode, List<MeshOperation> meshOpsList)
		{
			try
			{
				System.Xml.XmlNode meshOpNode = inputNode.SelectSingleNode("MeshOperations");
				// The operations read replace those held.
				if (meshOpNode != null)
					meshOpsList.Clear();
				if (meshOpNode != null && meshOpNode.HasChildNodes == true)
				{
					foreach (System.Xml.XmlNode node in meshOpNode.ChildNodes)
					{
						if (node != null)
						{
							// Each child element of MeshOperations becomes one operation whatever
							// its name. Type picks the subclass, and only length and skin-depth
							// types create an object.
							MeshOperation.TMeshOpType eMeshType = XMLNodeToMeshOpType(node, "Type");
							MeshOperation meshOp = null;
							if (eMeshType == MeshOperation.TMeshOpType.kMeshSetupLength)
							{
								meshOp = new LengthMeshOperation();
							}
							else if (eMeshType == MeshOperation.TMeshOpType.kMeshSetupSkinDepth)
							{
								meshOp = new SkinDepthMeshOperation();
							}

							if (meshOp != null)
							{
								meshOp.Name = XMLNodeToString(node, "Name", meshOp.Name);
								meshOp.Enabled = XMLNodeToBool(node, "Enabled", meshOp.Enabled);
								meshOp.RefineInside = XMLNodeToBool(node, "RefineInside", meshOp.RefineInside);
								meshOp.MeshRegion = XMLNodeToString(node, "Region", meshOp.MeshRegion);
								meshOp.NetsLayersList = XMLNodeToTupleList(node, "NetsLayers");

								// The subclass fields are read only after the common fields, and
								// only for the matching type.
								if (eMeshType == MeshOperation.TMeshOpType.kMeshSetupLength)
								{
									LengthMeshOperation castMeshOp = meshOp as LengthMeshOperation;
									if (castMeshOp != null)
									{
										castMeshOp.RestrictLength = XMLNodeToBool(node, "RestrictLength", castMeshOp.RestrictLength);
										castMeshOp.MaxLength = XMLNodeToString(node, "MaxLength", castMeshOp.MaxLength);
										castMeshOp.RestrictMaxElem = XMLNodeToBool(node, "RestrictMaxElem", castMeshOp.RestrictMaxElem);
										castMeshOp.MaxElems = XMLNodeToString(node, "MaxElems", castMeshOp.MaxElems);
									}
								}
								else if (eMeshType == MeshOperation.TMeshOpType.kMeshSetupSkinDepth)
								{
									SkinDepthMeshOperation castMeshOp = meshOp as SkinDepthMeshOperation;
									if (castMeshOp != null)
									{
										castMeshOp.RestrictMaxElem = XMLNodeToBool(node, "RestrictMaxElem", castMeshOp.RestrictMaxElem);
										castMeshOp.MaxElems = XMLNodeToString(node, "MaxElems", castMeshOp.MaxElems);
										castMeshOp.SkinDepth = XMLNodeToString(node, "SkinDepth", castMeshOp.SkinDepth);
										castMeshOp.SurfTriLength = XMLNodeToString(node, "SurfTriLength", castMeshOp.SurfTriLength);
										castMeshOp.NumLayers = XMLNodeToString(node, "NumLayers", castMeshOp.NumLayers);
									}
								}
							}
							meshOpsList.Add(meshOp);
						}
					}
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for mesh operations");
			}
		}

		static private void GetOutputVariablesFromXML(System.Xml.XmlNode inputNode, List<SetupOutputVariable> ovList)
		{
			try
			{
				System.Xml.XmlNode node = inputNode.SelectSingleNode("SetupOutputVariables");
				// The variables read replace those held.
				if (node != null)
					ovList.Clear();
				if (node != null && node.HasChildNodes == true)
				{
					// Each child element becomes one output variable, and fields missing from it
					// keep the SetupOutputVariable defaults.
					foreach (System.Xml.XmlNode o in node.ChildNodes)
					{
						if (o != null)
						{
							SetupOutputVariable ov = new SetupOutputVariable();

							if (ov != null)
							{
								ov.Name = XMLNodeToString(o, "Name", ov.Name);
								ov.Expression = XMLNodeToString(o, "Expression", ov.Expression);
								ov.Domain = XMLNodeToString(o, "Domain", ov.Domain);
							}

							ovList.Add(ov);
						}
					}
				}
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for Sweep Data");
			}
		}

		static private HFSSSimulationSettings.TSolveSliderType XMLNodeToSolveSliderType(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				HFSSSimulationSettings.TSolveSliderType solveSliderType = HFSSSimulationSettings.TSolveSliderType.kMedium;

				System.Xml.XmlNode typeNode = inputNode.SelectSingleNode(dataName);
				if (typeNode != null)
				{
					String tStr = typeNode.InnerText;
					if (tStr == "kFast")
						solveSliderType = HFSSSimulationSettings.TSolveSliderType.kFast;
					else if (tStr == "kAccurate")
						solveSliderType = HFSSSimulationSettings.TSolveSliderType.kAccurate;
				}

				return (solveSliderType);

			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for SolveSliderType");
				return HFSSSimulationSettings.TSolveSliderType.kFast;
			}
		}

		static private List<double> XMLNodeToDoubleList(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				List<double> dataList = new List<double>();
				System.Xml.XmlNode dataNode = inputNode.SelectSingleNode(dataName);
				if (dataNode != null)
				{
					// Every child node is parsed, including text or comment nodes. A value that
					// does not parse is added as 0, so the count matches the number of children.
					var nodes = dataNode.ChildNodes;
					foreach (System.Xml.XmlNode node in nodes)
					{
						double val = 0;
						double.TryParse(node.InnerText, out val);
						dataList.Add(val);

					}
				}
				return dataList;
			}
			catch (Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for double list");
				return null;
			}

		}

		static private List<KeyValuePair<String, String>> XMLNodeToStringPairList(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				System.Xml.XmlNode node = inputNode.SelectSingleNode(dataName);
				List<KeyValuePair<String, String>> pairList = new List<KeyValuePair<String, String>>();
				// Each child needs Name and Value. Unlike the dictionary reader, duplicates are
				// kept in order.
				foreach (System.Xml.XmlNode pair in node.ChildNodes)
				{
					String name = pair.SelectSingleNode("Name").InnerText;
					String value = pair.SelectSingleNode("Value").InnerText;
					KeyValuePair<String, String> p = new KeyValuePair<String, String>(name, value);
					pairList.Add(p);
				}
				return pairList;
			}
			catch(Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for string pair list");
				return null;
			}
		}
		static private Dictionary<String, String> XMLNodeToStringStringDictionary(System.Xml.XmlNode inputNode, String dataName)
		{
			try
			{
				// The named element must exist. If it does not, SelectNodes is called on null, an
				// error is reported, and null is returned instead of an empty dictionary.
				System.Xml.XmlNode node = inputNode.SelectSingleNode(dataName);
				Dictionary<String, String> stringMap = new Dictionary<String, String>();
				var nodes = node.SelectNodes("Data");
				foreach (System.Xml.XmlNode data in nodes)
				{
					String name = data.SelectSingleNode("Name").InnerText;
					String value = data.SelectSingleNode("Value").InnerText;
					// Duplicate names do not throw. The last Data element with a given Name wins.
					stringMap[name] = value;
				}
				return stringMap;
			}
			catch(Exception ex)
			{
				NGDesktop.AddErrorMessage(ex, "While reading XML for string=string dictionary");
				return null;
			}
		}
		/// <summary>
		/// Returns null for empty input and on any parse error, never an empty list in those cases.
		/// </summary>
		static private List<Dictionary<String, String>> XMLStringToListofStringStringDictionary(String XMLString)
		{
			// Empty input is logged at debug level only, not shown as an error, and gives null.
			if (XMLString == null || XMLString.Length == 0)
			{
				NGDesktop.LogDebug("XMLStringToListofStringStringDictionary: empty XMLString");
				return null;
			}

			try
			{
				List<Dictionary<String, String>> replaceStrings = new List<Dictionary<String, String>>();
				System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();

				xdoc.LoadXml(XMLString);

				// The root must be StringList. Each StringMap child becomes one dictionary keyed
				// by its child element names, and a repeated element name keeps the last text.
				System.Xml.XmlNode masterNode = xdoc.SelectSingleNode("StringList");
				var nodes = masterNode.SelectNodes("StringMap");

				foreach (System.Xml.XmlNode node in nodes)
				{
					Dictionary<String, String> s = new Dictionary<String, String>();
					foreach (System.Xml.XmlNode dataNode in node.ChildNodes)
					{
						s[dataNode.Name] = dataNode.InnerText;
					}
					replaceStrings.Add(s);
				}

				return replaceStrings;
			}
			catch(Exception ex)
			{
				// Failures here go to the log and not to the desktop error list, and the caller
				// gets null.
				NGDesktop.Log(ex, "XMLStringToListofStringStringDictionary");
				return null;
			}
		}

		/// <summary>
		/// Returns null for empty input and on any parse error.
		/// </summary>
		static private Dictionary<String, String> XMLStringToStringStringDictionaryEx(String XMLString)
		{
			if (XMLString == null || XMLString.Length == 0)
			{
				NGDesktop.LogDebug("XMLStringToStringStringDictionaryEx: empty XMLString");
				return null;
			}

			try
			{
				Dictionary<String, String> replaceStrings = new Dictionary<String, String>();
				System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();

				xdoc.LoadXml(XMLString);

				// The root must be StringMap with Data children holding Name and Value. A repeated
				// Name keeps the last value.
				System.Xml.XmlNode masterNode = xdoc.SelectSingleNode("StringMap");
				var nodes = masterNode.SelectNodes("Data");

				foreach (System.Xml.XmlNode node in nodes)
				{
					String name = node.SelectSingleNode("Name").InnerText;
					String value = node.SelectSingleNode("Value").InnerText;
					replaceStrings[name] = value;
				}

				return replaceStrings;
			}
			catch(Exception ex)
			{
				NGDesktop.Log(ex, "XMLStringToListofStringStringDictionaryEx");
				return null;
			}
		}

		static private String StringStringDictionaryToCBlockString(System.Collections.Generic.IDictionary<String, String> inputStrings)
		{
			// The dictionary is passed as a concrete Dictionary, because AddDictionary is called
			// with that type.
			DirectBuildBlock blk = new DirectBuildBlock(kBlockName);
			blk.AddDictionary(kStringMapName, inputStrings as Dictionary<String, String>);
			return blk.ToString();
		}
		static private String ListofStringStringDictionaryToCBlockString(System.Collections.Generic.IList<System.Collections.Generic.Dictionary<String, String>> inputStrings)
		{
			DirectBuildBlock blk = new DirectBuildBlock(kBlockName);
			// Every dictionary is added under the same map name, in list order. An empty list
			// gives a block with no maps.
			foreach (var inputS in inputStrings)
			{
				blk.AddDictionary(kStringMapName, inputS);
			}
			return blk.ToString();
		}
		/// <summary>
		/// Writing is left to SimSetupInfo.ToXML, so the element names read above have to match
		/// what ToXML emits.
		/// </summary>
		public static String GetXmlFromSetupInfo(SimSetupInfo<HFSSSimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<PEMSimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<SIWSimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<SIWDCIRSimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<LNASimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<TransientSimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<QEyeSimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<VEyeSimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
		public static String GetXmlFromSetupInfo(SimSetupInfo<AMISimulationSettings> setupInfo)
		{
			return setupInfo.ToXML();
		}
	}

}
