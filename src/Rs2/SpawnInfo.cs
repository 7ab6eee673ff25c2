/*
 * Holds one spawn entry (entity type, code, count, level, and whether it is left out of use
 * counts) and reads or writes it through an sne byte stream. The copy constructor copies every
 * field. The stream carries only type, code and level, so on input entityCount and
 * isIgnoreUseCount keep whatever value the object already had.
 */
using System;

namespace Rs2
{
    /// <summary>
    /// 怪物出現info
    /// </summary>
    
    [Serializable]
    public class SpawnInfo : sne.IStreamable
    {
        public EntityType.Value entityType;
        public int                  entityCode;
        public int                  entityCount;
        public int                  entityLevel;
        /// <summary>
        /// Set on a wave's entry that the wave manager leaves out when it sums up the monsters
        /// the waves use.
        /// </summary>
        public bool                 isIgnoreUseCount;

        public SpawnInfo(){
        }

        public SpawnInfo( SpawnInfo other ){
            entityType = other.entityType;
            entityCode = other.entityCode;
            entityCount = other.entityCount;
            entityLevel = other.entityLevel;
            isIgnoreUseCount = other.isIgnoreUseCount;
        }
        
        
        public DataCode.Value asDataCode{
            get {
                // Plain cast with no range check, so any int stored in entityCode comes back as a
                // DataCode value.
                return (DataCode.Value)entityCode;
            }
        }

        //IStreamable
        
        public virtual void serialize( sne.ByteStream stream ){
            if ( stream.isInput() ) {
                sne.InputStream is_ = stream as sne.InputStream;
                
                // Reads must match the write order below: one byte for the type, then an unsigned
                // 32-bit code, then a signed 32-bit level.
                entityType = ( EntityType.Value )is_.readByte();
                entityCode = ( int )is_.readUInt32();
                entityLevel = is_.readInt32();
            } else {
                sne.OutputStream os_ = stream as sne.OutputStream;
                
                os_.write( ( byte )entityType );
                os_.write( ( uint )entityCode );
                os_.write( entityLevel );
            }
        }
    }
}
