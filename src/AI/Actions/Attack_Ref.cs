/*
 * Gives ActionRef the entity's attack action, or null when the entity has no attack component.
 */
namespace AI.Actions
{
    public class Attack_Ref : ActionRef
    {
        protected override EntityAction LoadRef()
        {
            return Self.attack != null ? Self.attack.Action : null;
        }
    }
}
