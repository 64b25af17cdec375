using System;
using PlayFab.Json;
using PlayFab.SharedModels;

namespace PlayFab.AuthenticationModels
{
    /// <summary>
    /// Pairs an entity Id with its Type. GetEntityTokenRequest and GetEntityTokenResponse below
    /// both carry one as their Entity field. Serializable lets it be written out as a nested object
    /// of those types. In the request, a null Entity means the title's own entity rather than a
    /// player.
    /// </summary>
    [Serializable]
    public class EntityKey
    {
        /// <summary>
        /// Unique ID of the entity.
        /// </summary>
        public string Id;
        /// <summary>
        /// Unique type of the entity, as described in the Entity Type Catalog. For convenience, the Entity
        /// creation operations all have equivalents for types currently defined natively: namespace, title,
        /// title_player_account, character, group.
        /// </summary>
        public string Type;
    }

    /// <summary>
    /// Retrieves the entity token for the entity logged into the PlayFab service.
    /// </summary>
    [Serializable]
    public class GetEntityTokenRequest: PlayFabRequestCommon
    {
        /// <summary>
        /// Optional entity to perform this operation on behalf of. When using the client API, this entity
        /// is verified via signed receipt to be in the same namespace as the entity who created the session.
        /// When using the server-side API, this entity is trusted to be a valid entity in your namespace. A
        /// null value here performs the operation on behalf of the title, using the title's entity.
        /// </summary>
        public EntityKey Entity;
    }

    /// <summary>
    /// Contains the entity token for a session.
    /// </summary>
    [Serializable]
    public class GetEntityTokenResponse: PlayFabResultCommon
    {
        /// <summary>
        /// Key of the entity the token represents.
        /// </summary>
        public EntityKey Entity;
        /// <summary>
        /// The entity token for the current login session.
        /// </summary>
        public string EntityToken;
        /// <summary>
        /// Time the token will expire, if it is not refreshed.
        /// </summary>
        public DateTime? TokenExpiration;
    }
}
