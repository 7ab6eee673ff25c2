using System;

namespace Rs2
{
    /// <summary>
    /// 패키지 템플릿 : 
    /// </summary>
    public class PackageTemplate : BaseDataTemplate<Schemas.package_t>
    {
        /// <summary>
        /// Each row is one item with a count; the group value ties several rows into one bundle.
        /// </summary>
        public PackageTemplate(Schemas.package_t entry) : base(entry) { }

        /// <summary>
        /// 기본 스탯 :
        /// </summary>
        public BaseStats baseStats { get; private set; }

        /// <summary>
        /// 패키지 아이템 코드 : 
        /// </summary>
        public DataCode.Value packageItemCode { get { return (DataCode.Value)entry.package_item_code; } }

        /// <summary>
        /// 패키지 아이템 수량 :
        /// </summary>
        public uint packageItemCount { get { return entry.package_item_count; } }

        /// <summary>
        /// 묶음 그룹 : 
        /// </summary>
        public Int32 group { get { return (Int32)entry.package_group; } }

    }
}
