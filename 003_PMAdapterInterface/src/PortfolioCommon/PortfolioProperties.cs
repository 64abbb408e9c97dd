/*
 * Holds the portfolio's sizing and capital numbers plus two PotentialLossRules objects, one for
 * margin and one for potential loss per contract. A new instance is filled in by MakeDefault, and
 * Assign copies another instance into this one. The class is marked serializable, so all five
 * fields, the rule objects included, make up its serialized state.
 */
using System;
using PMAdapterInterface.portfolio;

namespace PortfolioCommon
{
    /// <summary>
    /// Serializable portfolio properties
    /// </summary>
    [Serializable]
    public class PortfolioProperties: IPortfolioProperties
    {
        double m_total_position_size;
        double m_position_size;
        double m_initial_capital;

        private PotentialLossRules m_marginPerCtrct=
            new PotentialLossRules();
        private PotentialLossRules m_potentialLossPerCtrct = 
            new PotentialLossRules();

        public PortfolioProperties()
        {
            MakeDefault();
        }

        /// <summary>
        /// Writes into the existing rule objects rather than creating new ones. Each rule gets a
        /// value for both the Absolute and Relative modes and then has Relative set as its current
        /// mode: margin gets 0 and 0, and potential loss gets 0.001 and 5. The two sizes become 100
        /// and the initial capital becomes 100000.
        /// </summary>
        public void MakeDefault()
        {
            m_total_position_size = 100;
            m_position_size = 100;
            m_initial_capital = 100000;
            m_marginPerCtrct.SetValue(
                PotentialLossRules.EPotLossPerCntrctMode.Absolute,0);
            m_marginPerCtrct.SetValue(
                PotentialLossRules.EPotLossPerCntrctMode.Relative, 0);
            m_marginPerCtrct.Current= PotentialLossRules.EPotLossPerCntrctMode.Relative;

            m_potentialLossPerCtrct.SetValue(
                PotentialLossRules.EPotLossPerCntrctMode.Absolute, 0.001);
            m_potentialLossPerCtrct.SetValue(
                PotentialLossRules.EPotLossPerCntrctMode.Relative, 5);
            m_potentialLossPerCtrct.Current= PotentialLossRules.EPotLossPerCntrctMode.Relative;
        }

        /// <summary>
        /// The rule objects are updated through their own Assign, so this instance keeps its own
        /// rule references and shares none with _other. A null _other throws
        /// NullReferenceException.
        /// </summary>
        public void Assign(PortfolioProperties _other)
        {
            m_marginPerCtrct.Assign(_other.m_marginPerCtrct);
            m_potentialLossPerCtrct.Assign(_other.m_potentialLossPerCtrct);
            m_total_position_size = _other.m_total_position_size;
            m_position_size = _other.m_position_size;
            m_initial_capital=_other.m_initial_capital;
        }

        #region IPortfolioProperties Members

        public double TotalPositionSize
        {
            get
            {
                return m_total_position_size;
            }
            set
            {
                m_total_position_size=value;
            }
        }

        public double PositionSize
        {
            get
            {
                return m_position_size;
            }
            set
            {
                m_position_size=value;
            }
        }

        public double InitialCapital
        {
            get
            {
                return m_initial_capital;
            }
            set
            {
                m_initial_capital=value;
            }
        }


        /// <summary>
        /// This setter can be reached only through the class type, because IPortfolioProperties
        /// exposes the rules get-only. It replaces the reference rather than copying the values.
        /// </summary>
        public PotentialLossRules PotentialLossPerCtrct
        {
            get
            {
                return m_potentialLossPerCtrct;
            }
            set
            {
                m_potentialLossPerCtrct=value;
            }
        }

        public PotentialLossRules MarginPerCtrct
        {
            get
            {
                return m_marginPerCtrct;
            }
            set
            {
                m_marginPerCtrct=value;
            }
        }
        #endregion
    }
}
