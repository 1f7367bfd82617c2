/*
 * Base class for updatable, drawable objects. Every member is an empty override point, and `IsEnd`
 * always returns false.
 */
using System;

namespace Prireto.Game.Scene
{
    public class UpdateDrawStandardObject : IDisposable
    {
        public virtual void Update()
        {

        }
        public virtual bool IsEnd()
        {
            return false;
        }

        public virtual void Draw()
        {

        }

        public virtual void Dispose()
        {

        }
    }
}
