/*
 * Holds a single numeric limit and tests a scalar result against it. Operation returns one
 * SearchResult for the source when its value is at or above the limit, and nothing otherwise or
 * when the source is not a scalar. The limit is written after the base cell's elements, and
 * Restore raises a value change notice only when the value it reads differs.
 */
using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The limit of a search operation: a value in the base units of the searched scalar result.
    /// The operation finds the result when its value reaches the limit.
    /// </summary>
    public class LimitObjectCell : Cell, ILimitObjectInternal
    {
        private ISearchSystemInternal m_search;
        private IResult m_result;
        private double m_limit;

        public LimitObjectCell(InstrumentStateDatabase db, string name, ISearchSystemInternal search)
            : base(db, name)
        {
            m_cellType = "LimitObject";
            m_search = search;
        }

        public IResult Result
        {
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_result = value;
                }
            }
        }

        public virtual object LimitValue
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                    return m_limit;
            }
        }

        public virtual ISearchResult[] Operation(IResult source)
        {
            IScalarResult scalar = source as IScalarResult;
            // Equality counts as reaching the limit: with a limit of -10, a value of -10 matches
            // and -10.5 does not.
            if (scalar != null && scalar.Value >= m_limit)
            {
                return new ISearchResult[] { new SearchResult(source.ResultInformation) };
            }
            return new ISearchResult[0];
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            archive.Writer.WriteElementString(ValueElementName, XmlConvert.ToString(m_limit));
        }

        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // A restored value equal to the current one raises no change notice.
            double val = XmlConvert.ToDouble(archive.Reader.ReadElementString(ValueElementName));
            if (val != m_limit)
            {
                m_limit = val;
                Changed(ChangeReason.ValueChanged);
            }
        }
    }
}
