/*
 * Picks the request verb (Get or Post) and declares the callbacks: one receives a BSON document,
 * the other an APIError.
 */
using MongoDB.Bson;

public enum APIMethod {
    Get,
    Post
}

public delegate void APIOnCompletion(BsonDocument document);

public delegate void APIOnError(APIError error);
