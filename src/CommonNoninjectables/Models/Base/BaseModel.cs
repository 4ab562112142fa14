/*
 * Root of the SQLite-mapped models: a string Id used as primary key and an IsDeleted flag.
 */
namespace ZalreTia.CommonNoninjectables.Models.Base
{
    using System;
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Interfaces;

    [Serializable]
    public abstract class BaseModel : IBaseModel
    {
        [PrimaryKey]
        public string Id { get; set; }

        public bool IsDeleted { get; set; }
    }
}
