/*
 * Holds one store product's display data as strings set once in the constructor and exposed
 * read-only. Prices stay in the store's string form, so no number parsing happens here.
 */
using UnityEngine;

public class IAPProductDesc
{
    private string m_productId;
    private string m_title;
    private string m_price;
    private string m_description;
    private string m_currencyCode;
    private string m_currencySymbol;

    public IAPProductDesc(string productID, string title, string price, string description, string currencyCode, string currencySymbol)
    {
        m_productId = productID;
        m_title = title;
        m_price = price;
        m_description = description;
        m_currencyCode = currencyCode;
        m_currencySymbol = currencySymbol;
    }

    public string ProductId
    {
        get { return m_productId; }
    }

    public string Title
    {
        get { return m_title; }
    }

    public string Price
    {
        get { return m_price; }
    }

    public string Description
    {
        get { return m_description; }
    }

    public string CurrencyCode
    {
        get { return m_currencyCode; }
    }

    public string CurrencySymbol
    {
        get { return m_currencySymbol; }
    }

    /// <summary>
    /// Produces, for example, "Product: x, Title: y, Description: z, Price: 0.69 GBP";
    /// CurrencySymbol is not included.
    /// </summary>
    public override string ToString()
    {
        return "Product: " + m_productId +
                ", Title: "  + m_title + 
                ", Description: " + m_description +
                ", Price: "  + m_price    + " " + m_currencyCode;
    }
}
